using UnityEngine;

/// <summary>
/// Keeps up to maxMonsters copies of monsterPrefab alive at this spot, one every spawnInterval
/// seconds; a Monster calls RemoveMonster when its life ends.
/// </summary>
public class MonsterSpawner : MonoBehaviour
{
    public GameObject monsterPrefab;
    public int maxMonsters = 5;
    public float spawnInterval = 1f;

    int _monsters;
    float _timer;

    void Update()
    {
        _timer += Time.deltaTime;
        if (_timer >= spawnInterval && _monsters < maxMonsters)
        {
            _timer = 0f;
            Instantiate(monsterPrefab, transform.position, Quaternion.identity);
            _monsters++;
        }
    }

    public void RemoveMonster()
    {
        _monsters--;
    }
}
