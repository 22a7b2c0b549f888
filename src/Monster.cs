using UnityEngine;

public class Monster : MonoBehaviour
{
    float lifetime = 0f; // здесь сохраняется сколько времени находился в мире
    public float SecondsToLive = 3f; // это слегка измененная переменная, где мы указываем сколько по времени она будет существовать

    void Update()
    {
        lifetime += Time.deltaTime;
        if (lifetime >= SecondsToLive)
        {  // проверяем не пора ли удалять монстра
            // The spawner is told before the object is destroyed. A MonsterSpawner must exist in
            // the scene.
            FindObjectOfType<MonsterSpawner>().RemoveMonster();

            Destroy(this.gameObject);
        }
    }
}
