/*
 * Runs a currency-exchange point. When the Player enters its 2D trigger, it snapshots the hero's
 * dollars, the hero's rubles and the machine's dollar stock from the GameSettings singleton. It
 * then starts a coroutine that advances a HUD bar one step every 0.3 seconds. Leaving the trigger
 * clears _near, which makes the coroutine hide the panel and restore the snapshot. Staying to the
 * end converts everything at once through ConvertAllSum, resets the dollar text, then notifies
 * GameManager and the OnChangeCurrency action.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using System;
using RenleTra;

public class exchangeCurrency : MonoBehaviour {
    
    public AudioClip exchangeSound;

    public Action OnChangeCurrency;

    HeroController hero;
    bool _near;

    /// <summary>
    /// Snapshot written by SaveBankData and read back only by RestoreBankData.
    /// </summary>
    float _saveHeroDollars;
    float _saveHeroRubles;
    int _saveDollarsInBankomat;

    private void SaveBankData()
    {
        _saveHeroDollars = Singleton<GameSettings>.Instance.heroDollars;
        _saveHeroRubles = Singleton<GameSettings>.Instance.heroRubles;
        _saveDollarsInBankomat = Singleton<GameSettings>.Instance.dollarsInBankomat;
    }

    private void RestoreBankData()
    {
        Singleton<GameSettings>.Instance.heroDollars = _saveHeroDollars;
        Singleton<GameSettings>.Instance.heroRubles = _saveHeroRubles;
        Singleton<GameSettings>.Instance.dollarsInBankomat = _saveDollarsInBankomat;
    }

    void Start()
    {
        

    }

    /// <summary>
    /// Does nothing unless this object has an AudioSource and a clip is given; otherwise it sets
    /// the volume to 1 before playing.
    /// </summary>
    private void PlaySound(AudioClip clip)
    {
        if (GetComponent<AudioSource>() != null && clip != null)
        {
            GetComponent<AudioSource>().volume = 1f;
            GetComponent<AudioSource>().PlayClip(clip);
        }
    }

    void exchange(GameObject go)
    {
    }

    /// <summary>
    /// Converts as many whole steps as both the machine stock and the rubles allow;
    /// dollarsForSecond must be non-zero for the integer division. Example: stock 100,
    /// dollarsForSecond 10, rate 60 gives 10 steps at 600 rubles each. With 4000 rubles, min(10, 6)
    /// is 6, so the hero gains 60 dollars and loses 3600 rubles, leaving 40 in the machine. A stock
    /// of 105 would still give 10 steps, leaving the extra 5 unconverted.
    /// </summary>
    void ConvertAllSum()
    {
        int repeats = Singleton<GameSettings>.Instance.dollarsInBankomat / Singleton<GameSettings>.Instance.dollarsForSecond;

        float heroRubles = Singleton<GameSettings>.Instance.heroRubles;
        float stepCostRubles = Singleton<GameSettings>.Instance.exhangeRate * Singleton<GameSettings>.Instance.dollarsForSecond;
        // Conversion only happens when the rubles strictly exceed the cost of one step, and only
        // the steps the rubles pay for are bought; the rest stays in the machine.
        if (heroRubles - stepCostRubles > 0)
        {
            repeats = Mathf.Min(repeats, (int)(heroRubles / stepCostRubles));
            Singleton<GameSettings>.Instance.heroDollars += Singleton<GameSettings>.Instance.dollarsForSecond*repeats;
            Singleton<GameSettings>.Instance.heroRubles -= stepCostRubles*repeats;
            Singleton<GameSettings>.Instance.dollarsInBankomat -= Singleton<GameSettings>.Instance.dollarsForSecond*repeats;
        }
    }

    /// <summary>
    /// Buys a single step per call, and only while the machine holds dollars and the rubles
    /// strictly exceed the step cost. The sound plays only on a purchase. The dollar text turns
    /// green whenever the machine is not empty and black once it is.
    /// </summary>
    void convertCurrency()
    {
        if(Singleton<GameSettings>.Instance.dollarsInBankomat > 0)
        {
            float heroRubles = Singleton<GameSettings>.Instance.heroRubles;
            float stepCostRubles = Singleton<GameSettings>.Instance.exhangeRate * Singleton<GameSettings>.Instance.dollarsForSecond;
            if (heroRubles - stepCostRubles > 0)
            {
                Singleton<GameSettings>.Instance.heroDollars += Singleton<GameSettings>.Instance.dollarsForSecond;
                Singleton<GameSettings>.Instance.heroRubles -= stepCostRubles;
                Singleton<GameSettings>.Instance.dollarsInBankomat -= Singleton<GameSettings>.Instance.dollarsForSecond;

                PlaySound(exchangeSound);
                
            }
            SetDollarTextColor(Color.green);
        }
        else
        {
            SetDollarTextColor(Color.black);
        }
    }

    IEnumerator exchangeNew()
    {
        // Stops a second run while the Player is still marked as near; _near is reset only by
        // OnTriggerExit2D.
        if (_near)
        {
            yield break;
        }

        _near = true;
        SetDollarTextColor(Color.green);
        RenleTra.GameManager.instance.hud.ShowExchangePanel(true);
        // The step count is fixed here, so the animation lasts about repeats times 0.3 seconds,
        // for example 3 seconds for 10 steps.
        int repeats = Singleton<GameSettings>.Instance.dollarsInBankomat / Singleton<GameSettings>.Instance.dollarsForSecond;

        for (int i = 0; i < repeats; i++)
        {
            // Set false by OnTriggerExit2D while the loop waits, which cancels the exchange and
            // puts back the values saved when it started.
            if (!_near)
            {
                RenleTra.GameManager.instance.hud.ShowExchangePanel(false);
                RestoreBankData();
                yield break;
            }
            GameManager.instance.hud.SetEchangeBarValues(GameManager.instance.hero.transform.position, i + 1, repeats);

            PlaySound(exchangeSound);
            yield return new WaitForSeconds(0.3f);
        }
        // Yields once more before converting; when repeats is 0 the loop is skipped and the
        // conversion follows this wait.
        yield return new WaitForSeconds(0f);

        RenleTra.GameManager.instance.hud.ShowExchangePanel(false);
        ConvertAllSum();
        SetDollarTextColor(Color.black);
        GameManager.instance.hud.dollarCount.transform.localScale = Vector3.one;
        GameManager.instance.OnChangeCurrency(0.1f);

        if (OnChangeCurrency != null)
        {
            OnChangeCurrency();
        }
    }

    private void SetDollarTextColor(Color col)
    {
        GameManager.instance.hud.dollarCount.color = col;
    }

    private void StartExchange()
    {
        // The snapshot is taken before exchangeNew checks _near, so every Player entry rewrites it
        // even when the coroutine then stops at once.
        SaveBankData();
        StartCoroutine(exchangeNew());
    }

    void OnTriggerEnter2D(Collider2D other)
    {

        if (other.CompareTag("Player"))
        {

            StartExchange();
        }
    }
    /// <summary>
    /// Only the Player's exit clears _near, which both cancels a running exchange and allows the
    /// next entry to start one.
    /// </summary>
    void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            _near = false;
        }
    }

    void OnTriggerStay2D(Collider2D other)
    {
       
    }
}
