/*
 * Spawns up to seven enemy prefabs, each slot with its own quota, timer and delay, at random
 * children of a waypoint root. Start reads the quotas for StaticManager.level from
 * getEnemyBeastInLevel and sets level-dependent first delays. Update then runs seven identical
 * blocks, one per slot. A slot spawns once its timer passes its delay and fewer objects tagged
 * Enemy exist than the level cap; it then resets its timer, draws a 4 to 20 second delay and
 * lowers its quota, stopping at zero.
 */
using UnityEngine;

public class SpawEnemy : MonoBehaviour {
    /// <summary>
    /// Seconds accumulated per slot since its last spawn; a slot's timer stops advancing once its
    /// quota is used up.
    /// </summary>
    float time1;
    float time2;
    float time3;
    float time4;
    float time5;
    float time6;
    float time7;

    /// <summary>
    /// Parent whose children are the possible spawn points; it needs at least one child, or
    /// GetChild fails.
    /// </summary>
    public Transform randomPos;
    /// <summary>
    /// Prefab slots in the order Start fills the quotas: 1 beast, 2 normal zombie, 3 fast zombie, 4
    /// axe zombie, 5 robot, 6 numEnemyM1, 7 numEnemyM2.
    /// </summary>
    public GameObject objectGen1;
    public GameObject objectGen2;
    public GameObject objectGen3;
    public GameObject objectGen4;
    public GameObject objectGen5;
    public GameObject objectGen6;
    public GameObject objectGen7;

    /// <summary>
    /// Delay in seconds that a slot's timer must exceed before its next spawn; Start replaces the
    /// initial 1.
    /// </summary>
    private float nextTimeRandom1 = 1;
    private float nextTimeRandom2 = 1;
    private float nextTimeRandom3 = 1;
    private float nextTimeRandom4 = 1;
    private float nextTimeRandom5 = 1;
    private float nextTimeRandom6 = 1;
    private float nextTimeRandom7 = 1;

    /// <summary>
    /// Remaining spawns per slot for this level; a slot does no work once its count reaches zero.
    /// </summary>
    private int numEnemy1;
    private int numEnemy2;
    private int numEnemy3;
    private int numEnemy4;
    private int numEnemy5;
    private int numEnemy6;
    private int numEnemy7;

    void Start() {
        // Falls back to the object tagged WPPathfinder when none is assigned in the Inspector;
        // such an object must exist, or reading transform throws.
        if (randomPos == null) {
            randomPos = GameObject.FindGameObjectWithTag("WPPathfinder").transform;
        }
        // First delay is drawn between 0 and 4 + (3 - level) * 3 seconds: level 1 gives up to 10
        // s, level 3 up to 4 s, and each further level lowers the bound by 3 s, so higher levels
        // start spawning sooner.
        nextTimeRandom1 = Random.Range(0f, 4f + (3 - StaticManager.level) * 3);
        nextTimeRandom2 = Random.Range(0f, 4f + (3 - StaticManager.level) * 3);
        nextTimeRandom3 = Random.Range(0f, 4f + (3 - StaticManager.level) * 3);
        nextTimeRandom4 = Random.Range(0f, 4f + (3 - StaticManager.level) * 3);
        nextTimeRandom5 = Random.Range(0f, 4f + (3 - StaticManager.level) * 3);
        nextTimeRandom6 = Random.Range(0f, 4f + (3 - StaticManager.level) * 3);
        nextTimeRandom7 = Random.Range(0f, 4f + (3 - StaticManager.level) * 3);

        //get enemy to level
        structNumberEnemy enemys = StaticManager.getEnemyBeastInLevel();
        // Copies the quotas into this component's own counters, so decrementing them leaves the
        // returned object and StaticManager.numEnemy unchanged.
        numEnemy1 = enemys.numBeast;
        numEnemy2 = enemys.numNormalZombie;
        numEnemy3 = enemys.numFastZombie;
        numEnemy4 = enemys.numAxeZombie;
        numEnemy5 = enemys.numEnemyRobot;
        numEnemy6 = enemys.numEnemyM1;
        numEnemy7 = enemys.numEnemyM2;
    }

    void Update() {
        //object 1
        if (numEnemy1 > 0) {
            time1 += Time.deltaTime;
            if (time1 > nextTimeRandom1) {
                // Counts every active object tagged Enemy, whichever slot made it, so all slots
                // compete for the same room.
                GameObject[] result = GameObject.FindGameObjectsWithTag("Enemy");
                // Cap is 5 + level / 5 with integer division: levels 1 to 4 allow 5, levels 5 to 9
                // allow 6, level 20 allows 9. When full, the timer is not reset, so the slot
                // checks again every frame until room frees up.
                if (result.Length < 5 + StaticManager.level / 5) {
                    time1 = 0;
                    // Later delays ignore level: 1 to 5 times 4 gives 4 to 20 seconds.
                    nextTimeRandom1 = Random.Range(1f, 5f) * 4f;
                    // The int overload excludes the upper bound, so the index stays within the
                    // children.
                    int randomPosIndex = Random.Range(0, randomPos.transform.childCount);
                    // Lifts the spawn 1 to 1.5 units above the waypoint; the int 1 converts to
                    // float, so the float overload is used.
                    Vector3 pos = randomPos.GetChild(randomPosIndex).position + new Vector3(0, Random.Range(1, 1.5f), 0);
                    Instantiate(objectGen1, pos, Quaternion.identity);
                    // The quota drops only on an actual spawn, so a blocked attempt never uses it
                    // up.
                    numEnemy1--;
                }
            }
        }

        //object 2
        if (numEnemy2 > 0) {
            time2 += Time.deltaTime;
            if (time2 > nextTimeRandom2) {
                GameObject[] result = GameObject.FindGameObjectsWithTag("Enemy");
                if (result.Length < 5 + StaticManager.level / 5) {
                    time2 = 0;
                    nextTimeRandom2 = Random.Range(1f, 5f) * 4f;
                    int randomPosIndex = Random.Range(0, randomPos.transform.childCount);
                    Vector3 pos = randomPos.GetChild(randomPosIndex).position + new Vector3(0, Random.Range(1, 1.5f), 0);
                    Instantiate(objectGen2, pos, Quaternion.identity);
                    numEnemy2--;
                }
            }
        }

        //object 3
        if (numEnemy3 > 0) {
            time3 += Time.deltaTime;
            if (time3 > nextTimeRandom3) {
                GameObject[] result = GameObject.FindGameObjectsWithTag("Enemy");
                if (result.Length < 5 + StaticManager.level / 5) {
                    time3 = 0;
                    nextTimeRandom3 = Random.Range(1f, 5f) * 4f;
                    int randomPosIndex = Random.Range(0, randomPos.transform.childCount);
                    Vector3 pos = randomPos.GetChild(randomPosIndex).position + new Vector3(0, Random.Range(1, 1.5f), 0);
                    Instantiate(objectGen3, pos, Quaternion.identity);
                    numEnemy3--;
                }
            }
        }

        //object 4
        if (numEnemy4 > 0) {
            time4 += Time.deltaTime;
            if (time4 > nextTimeRandom4) {
                GameObject[] result = GameObject.FindGameObjectsWithTag("Enemy");
                if (result.Length < 5 + StaticManager.level / 5) {
                    time4 = 0;
                    nextTimeRandom4 = Random.Range(1f, 5f) * 4f;
                    int randomPosIndex = Random.Range(0, randomPos.transform.childCount);
                    Vector3 pos = randomPos.GetChild(randomPosIndex).position + new Vector3(0, Random.Range(1, 1.5f), 0);
                    Instantiate(objectGen4, pos, Quaternion.identity);
                    numEnemy4--;
                }
            }
        }

        //object 5
        if (numEnemy5 > 0) {
            time5 += Time.deltaTime;
            if (time5 > nextTimeRandom5) {
                GameObject[] result = GameObject.FindGameObjectsWithTag("Enemy");
                if (result.Length < 5 + StaticManager.level / 5) {
                    time5 = 0;
                    nextTimeRandom5 = Random.Range(1f, 5f) * 4f;
                    int randomPosIndex = Random.Range(0, randomPos.transform.childCount);
                    Vector3 pos = randomPos.GetChild(randomPosIndex).position + new Vector3(0, Random.Range(1, 1.5f), 0);
                    Instantiate(objectGen5, pos, Quaternion.identity);
                    numEnemy5--;
                }
            }
        }

        //object 6
        if (numEnemy6 > 0) {
            time6 += Time.deltaTime;
            if (time6 > nextTimeRandom6) {
                GameObject[] result = GameObject.FindGameObjectsWithTag("Enemy");
                if (result.Length < 5 + StaticManager.level / 5) {
                    time6 = 0;
                    nextTimeRandom6 = Random.Range(1f, 5f) * 4f;
                    int randomPosIndex = Random.Range(0, randomPos.transform.childCount);
                    Vector3 pos = randomPos.GetChild(randomPosIndex).position + new Vector3(0, Random.Range(1, 1.5f), 0);
                    Instantiate(objectGen6, pos, Quaternion.identity);
                    numEnemy6--;
                }
            }
        }

        //object 7 
        if (numEnemy7 > 0) {
            time7 += Time.deltaTime;
            if (time7 > nextTimeRandom7) {
                GameObject[] result = GameObject.FindGameObjectsWithTag("Enemy");
                if (result.Length < 5 + StaticManager.level / 5) {
                    time7 = 0;
                    nextTimeRandom7 = Random.Range(1f, 5f) * 4f;
                    int randomPosIndex = Random.Range(0, randomPos.transform.childCount);
                    Vector3 pos = randomPos.GetChild(randomPosIndex).position + new Vector3(0, Random.Range(1, 1.5f), 0);
                    Instantiate(objectGen7, pos, Quaternion.identity);
                    numEnemy7--;
                }
            }
        }
    }
}
