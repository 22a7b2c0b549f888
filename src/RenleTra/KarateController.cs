/*
 * Turns 2D collisions with enemies into karate hits. A tagged enemy whose name contains a filter
 * string and whose SimpleAI2D is not disabled takes the damage stored in TalentsManager2. Its AI
 * is then stunned for stunningTime, and it is pushed away from the hero with a random spin. The
 * KarateTalent asset is found once in Awake and supplies the filter, stun time and torque range,
 * while damage and impulse come from the values that its ApplyTalent wrote.
 */
using UnityEngine;

namespace RenleTra
{
    public class KarateController : MonoBehaviour
    {
        private KarateTalent karate;
        delegate void Task();
        SimpleAI2D  stunnedAI;

        void Awake()
        {
            karate = (KarateTalent)TalentsManager2.Instance().FindTalent<KarateTalent>();
        }

        void OnCollision(Collision2D coll)
        {
            if(coll.gameObject.CompareTag("Enemy"))
            {
                if (!CheckFilter(coll.gameObject.name))
                    return;

                SimpleAI2D aiScript = coll.gameObject.GetComponent<SimpleAI2D>();
                if (aiScript == null)
                    return;

                // Stay events repeat on each physics step while contact lasts, so enemies whose AI
                // is already disabled are skipped here.
                if (aiScript.IsDisabledAI())
                    return;

                var baseEnemy = coll.gameObject.GetComponent<BaseEnemy>();
                if (baseEnemy == null)
                    return;

                // After a reset, damage and impulse are 0: the damage call still runs, and
                // PushEnemy returns early.
                ApplyEnemyDamage(baseEnemy, TalentsManager2.Instance().karateDamage);

                aiScript.DisableAI();
                aiScript.RestoreAIByDelay(karate.stunningTime);
                
                PushEnemy(coll.gameObject, TalentsManager2.Instance().karateImpulse);

                stunnedAI = aiScript;
            }
        }
        //-----------------------
        public void OnCollisionEnter2D(Collision2D coll)
        {
            OnCollision(coll);
        }
        //===============================
        public void OnCollisionStay2D(Collision2D coll)
        {
            OnCollision(coll);
        }
        //-----------------------
        bool CheckFilter(string enemyName)
        {
            // This is a substring match, so a filter entry "Orc" matches "Orc(Clone)". An empty
            // filter array matches nothing, and then no enemy is hit.
            for (int i = 0; i < karate.enemyFilter.Length; i++)
            {
                if (enemyName.Contains(karate.enemyFilter[i]))
                {
                    return true;
                }
            }

            return false;
        }
        //----------------------------
        void MyInvoke(Task task, float time)
        {
            Invoke(task.Method.Name, time);
        }
        //-----------------------------
        void RestoreAI()
        {
            stunnedAI.SetCanUpdate(true);
            stunnedAI = null;
        }
        //-----------------------------
        void ApplyEnemyDamage(BaseEnemy enemy, float damage)
        {
            enemy.makeDamage(damage, gameObject, GameManager.instance.hero.transform.position, 5.0f, false);
            // The hit sound plays only if the enemy survived the damage.
            if(!enemy.IsDead)
                SoundManager.instance.PlaySelfSound(enemy.hitIdSound, 0.0f, 0.0f, gameObject);
        }
        //-----------------------------
        protected void PushEnemy(GameObject enemy, float pushImpulse)
        {
            if (pushImpulse <= 0f)
                return;

            var hero = GameManager.instance.hero;
            var enemyPos = (Vector2)enemy.transform.position;
            var heroPos = (Vector2)hero.transform.position;
            // The push points from the hero toward the enemy. If both positions coincide,
            // normalized gives a zero vector and only the torque has an effect.
            var pushDir = (enemyPos - heroPos).normalized;
            var body = enemy.GetComponent<Rigidbody2D>();
            body.AddTorque(Random.Range(karate.torqueRange.x, karate.torqueRange.y));
            body.AddForce(pushDir * pushImpulse);
        }

    }
}
