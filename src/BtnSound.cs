using UnityEngine;
using RenleTra;

public class BtnSound : MonoBehaviour
{
    public enum BtnType
    {
        NORMAL,
        LEARN_TALENT
    }

    public BtnType btnType;

	/// <summary>
	/// Looks up the global sound id for this button type and plays it. A negative id, or a type
	/// with no case, plays nothing.
	/// </summary>
	public void Press () 
    {
        int sId = -1;
        switch (btnType)
        {
            case BtnType.NORMAL:
                sId = Singleton<GameSettings>.Instance.GlobalParams.normalBtnSoundId;
                break;
            case BtnType.LEARN_TALENT:
                sId = Singleton<GameSettings>.Instance.GlobalParams.learnTalentSoundId;
                break;
        }
        if(sId >= 0)
            SoundManager.instance.PlaySelfSound(sId);
	}
}
