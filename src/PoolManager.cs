/*
 * Keeps pre-built, inactive copies of enemy, item and map-object prefabs in one queue per name, so
 * gameplay can take and hand back objects instead of instantiating them. Generate_Object fills the
 * queues and builds single shared instances of the player, ladder, skull, nameplate and stone.
 * Get_Object dequeues and activates by name, linking enemies to the shared player and the
 * PlayManager, and Return_Object deactivates and requeues. Random_Spawn picks a name by weighted
 * chance that callers can pass to Get_Object. Playmanager should be assigned before enemies or the
 * player are requested, since its current value is handed to them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class PoolManager : Singleton<PoolManager>
{
    /// <summary>
    /// Every prefab in these arrays needs the Object component, and enemy and item prefabs also
    /// need Enemy or Item, because Generate_Object, Random_Spawn and Rental_Item read them.
    /// </summary>
    [SerializeField] private GameObject[] enemy;
    [SerializeField] private GameObject[] item;
    [SerializeField] private GameObject[] gameObj;
    [SerializeField] private GameObject player;
    [SerializeField] private GameObject ladder;
    [SerializeField] private GameObject skull;
    [SerializeField] private GameObject nameplate;
    [SerializeField] private GameObject ametisstone;
    /// <summary>
    /// Number of copies of each prefab that Generate_Object builds; for example, 5 with one "bat"
    /// prefab puts 5 bats in spawnBat.
    /// </summary>
    [SerializeField] private int maxObjCount;

    /// <summary>
    /// One queue per name: Get_Object takes from the front and Return_Object appends, so each queue
    /// holds the inactive objects ready to hand out.
    /// </summary>
    private Queue<GameObject> spawnSpider;
    private Queue<GameObject> spawnPoisonSpider;
    private Queue<GameObject> spawnQueenSpider;
    private Queue<GameObject> spawnBabySpider;
    private Queue<GameObject> spawnBat;
    private Queue<GameObject> spawnPoisonBat;
    private Queue<GameObject> spawnZombie;
    private Queue<GameObject> spawnMole;
    private Queue<GameObject> spawnAmetis;
    private Queue<GameObject> spawnBattery;
    private Queue<GameObject> spawnKnife;
    private Queue<GameObject> spawnPaintgun;
    private Queue<GameObject> spawnInk;
    private Queue<GameObject> spawnRiceball;
    private Queue<GameObject> spawnPill;
    private Queue<GameObject> spawnWeb;
    private Queue<GameObject> spawnHole;

    /// <summary>
    /// Single shared instances, built once per Generate_Object call and handed out by Get_Object
    /// without being dequeued, so every caller receives the same object.
    /// </summary>
    private GameObject spawnPlayer;
    private GameObject spawnLadder;
    private GameObject spawnSkull;
    private GameObject spawnNameplate;
    private GameObject spawnAmetisstone;
    private PlayManager playmanager;
    private bool allGenerate;
    private bool allDelete;

    /// <summary>
    /// The queues are created in Awake, so Return_Object and Delete_Object never meet a null queue
    /// even before Generate_Object runs.
    /// </summary>
    public override void SingletonAwake()
    {
        spawnSpider = new Queue<GameObject>();
        spawnPoisonSpider = new Queue<GameObject>();
        spawnQueenSpider = new Queue<GameObject>();
        spawnBabySpider = new Queue<GameObject>();
        spawnBat = new Queue<GameObject>();
        spawnPoisonBat = new Queue<GameObject>();
        spawnZombie = new Queue<GameObject>();
        spawnMole = new Queue<GameObject>();
        spawnAmetis = new Queue<GameObject>();
        spawnBattery = new Queue<GameObject>();
        spawnKnife = new Queue<GameObject>();
        spawnPaintgun = new Queue<GameObject>();
        spawnInk = new Queue<GameObject>();
        spawnRiceball = new Queue<GameObject>();
        spawnPill = new Queue<GameObject>();
        spawnWeb = new Queue<GameObject>();
        spawnHole = new Queue<GameObject>();
    }

    public void Generate_Object()
    {
        // Each pass of the outer loop clones every prefab once, so a pool ends with maxObjCount
        // times the number of prefabs that share its name.
        for (int i = 0; i < maxObjCount; i++) {
            for (int k = 0; k < enemy.Length; k++) {
            GameObject clone = Instantiate(enemy[k]);
            // The clone's name decides its queue; a name that matches no branch leaves the clone
            // inactive and in no queue.
            string name = clone.GetComponent<Object>().Name;
            // Deactivated before queuing, so pooled objects stay hidden and idle until Get_Object
            // hands them out.
            clone.SetActive(false);
            if (name == "spider") {
                spawnSpider.Enqueue(clone);
            }
            else if(name == "poisonspider") {
                spawnPoisonSpider.Enqueue(clone);
            }
            else if(name == "queenspider") {
                spawnQueenSpider.Enqueue(clone);
            }
            else if (name == "babyspider") {
                spawnBabySpider.Enqueue(clone);
            }
             else if (name == "bat") {
                spawnBat.Enqueue(clone);
            }
            else if (name == "poisonbat") {
                spawnPoisonBat.Enqueue(clone);
            }
             else if (name == "zombie") {
                spawnZombie.Enqueue(clone);
            }
            else if (name == "mole") {
                spawnMole.Enqueue(clone);
            }
        }

        for (int k = 0; k < item.Length; k++) {
            GameObject clone = Instantiate(item[k]);
            string name = clone.GetComponent<Object>().Name;
            clone.SetActive(false);
            if (name == "ametis") {
                spawnAmetis.Enqueue(clone);
            }
            else if(name == "battery") {
                spawnBattery.Enqueue(clone);
            }
            else if(name == "knife") {
                spawnKnife.Enqueue(clone);
            }
            else if (name == "paintgun") {
                spawnPaintgun.Enqueue(clone);
            }
            else if(name == "ink") {
                spawnInk.Enqueue(clone);
            }
            else if(name == "riceball") {
                spawnRiceball.Enqueue(clone);
            }
            else if (name == "pill") {
                spawnPill.Enqueue(clone);
            }
        }

        for (int k = 0; k < gameObj.Length; k++) {
            GameObject clone = Instantiate(gameObj[k]);
            string name = clone.GetComponent<Object>().Name;
            clone.SetActive(false);
            if (name == "web") {
                spawnWeb.Enqueue(clone);
            }
            // The two names cannot both match, so each clone is queued at most once even without
            // else-if.
            if (name == "hole") {
                spawnHole.Enqueue(clone);
            }
        }
       }
       
       // These lines sit outside the loop, so each shared object is built once per call whatever
       // maxObjCount is; a second call replaces these references and adds more clones to the
       // queues.
       spawnPlayer = Instantiate(player);
       spawnPlayer.SetActive(false);
       spawnLadder = Instantiate(ladder);
       spawnLadder.SetActive(false);
       spawnSkull = Instantiate(skull);
       spawnSkull.SetActive(false);
       spawnNameplate = Instantiate(nameplate);
       spawnNameplate.SetActive(false);
       spawnAmetisstone = Instantiate(ametisstone);
       spawnAmetisstone.SetActive(false);
       // Marks the pools as built; callers read and reset this through Generate.
       allGenerate = true;
    }

    /// <summary>
    /// Checks the name against each pool in turn. An empty queue falls through to the remaining
    /// checks, none of which match, so it returns null rather than building a new object. Unknown
    /// names also give null.
    /// </summary>
    public GameObject Get_Object(string name)
    {
            // 몬스터
            if (name == "spider") {
                if(spawnSpider.Count > 0){
                    GameObject reply = spawnSpider.Dequeue();
                    // Enemies are pointed at the shared player and the current PlayManager on
                    // every checkout, and this happens before SetActive(true), so the references
                    // are in place when the object's enable callbacks run.
                    reply.GetComponent<Enemy>().SpawnPlayer = spawnPlayer;
                    reply.GetComponent<Mover>().Playmanager = playmanager;
                    reply.SetActive(true);
                    return reply;
                }
            }
            if (name == "poisonspider") {
                if(spawnPoisonSpider.Count > 0){
                    GameObject reply = spawnPoisonSpider.Dequeue();
                    reply.GetComponent<Enemy>().SpawnPlayer = spawnPlayer;
                    reply.GetComponent<Mover>().Playmanager = playmanager;
                    reply.SetActive(true);
                    return reply;
                }
            }
             if (name == "queenspider") {
                if(spawnQueenSpider.Count > 0){
                    GameObject reply = spawnQueenSpider.Dequeue();
                    reply.GetComponent<Enemy>().SpawnPlayer = spawnPlayer;
                    reply.GetComponent<Mover>().Playmanager = playmanager;
                    reply.SetActive(true);
                    return reply;
                }
            }
             if (name == "babyspider") {
                if(spawnBabySpider.Count > 0){
                    GameObject reply = spawnBabySpider.Dequeue();
                    reply.GetComponent<Enemy>().SpawnPlayer = spawnPlayer;
                    reply.GetComponent<Mover>().Playmanager = playmanager;
                    reply.SetActive(true);
                    return reply;
                }
            }
             if (name == "bat") {
                if(spawnBat.Count > 0){
                    GameObject reply = spawnBat.Dequeue();
                    reply.GetComponent<Enemy>().SpawnPlayer = spawnPlayer;
                    reply.GetComponent<Mover>().Playmanager = playmanager;
                    reply.SetActive(true);
                    return reply;
                }
            }
             if (name == "poisonbat") {
                if(spawnPoisonBat.Count > 0){
                    GameObject reply = spawnPoisonBat.Dequeue();
                    reply.GetComponent<Enemy>().SpawnPlayer = spawnPlayer;
                    reply.GetComponent<Mover>().Playmanager = playmanager;
                    reply.SetActive(true);
                    return reply;
                }
            }
             if (name == "zombie") {
                if(spawnZombie.Count > 0){
                    GameObject reply = spawnZombie.Dequeue();
                    reply.GetComponent<Enemy>().SpawnPlayer = spawnPlayer;
                    reply.GetComponent<Mover>().Playmanager = playmanager;
                    reply.SetActive(true);
                    return reply;
                }
            }
            if (name == "mole") {
                if(spawnMole.Count > 0){
                    GameObject reply = spawnMole.Dequeue();
                    reply.GetComponent<Enemy>().SpawnPlayer = spawnPlayer;
                    reply.GetComponent<Mover>().Playmanager = playmanager;
                    reply.SetActive(true);
                    return reply;
                }
            }
            // 아이템
            if (name == "ametis") {
                if(spawnAmetis.Count > 0){
                    GameObject reply = spawnAmetis.Dequeue();
                    reply.SetActive(true);
                    return reply;
                }
            }
            if (name == "battery") {
                if(spawnBattery.Count > 0){
                    GameObject reply = spawnBattery.Dequeue();
                    reply.SetActive(true);
                    return reply;
                }
            }
            if (name == "knife") {
                if(spawnKnife.Count > 0){
                    GameObject reply = spawnKnife.Dequeue();
                    reply.SetActive(true);
                    return reply;
                }
            }
            if (name == "paintgun") {
                if(spawnPaintgun.Count > 0){
                    GameObject reply = spawnPaintgun.Dequeue();
                    reply.SetActive(true);
                    return reply;
                }
            }
            if (name == "ink") {
                if(spawnInk.Count > 0){
                    GameObject reply = spawnInk.Dequeue();
                    reply.SetActive(true);
                    return reply;
                }
            }
            if (name == "riceball") {
                if(spawnRiceball.Count > 0){
                    GameObject reply = spawnRiceball.Dequeue();
                    reply.SetActive(true);
                    return reply;
                }
            }
            if (name == "pill") {
                if(spawnPill.Count > 0){
                    GameObject reply = spawnPill.Dequeue();
                    reply.SetActive(true);
                    return reply;
                }
            }
            //오브젝트
            if (name == "web") {
                if(spawnWeb.Count > 0){
                    GameObject reply = spawnWeb.Dequeue();
                    reply.SetActive(true);
                    return reply;
                }
            }
            if (name == "hole") {
                if(spawnHole.Count > 0){
                    GameObject reply = spawnHole.Dequeue();
                    reply.SetActive(true);
                    return reply;
                }
            }
            // The player leaves no queue and is not activated here; only its Mover receives the
            // current PlayManager, and the caller decides when to show it.
            if (name == "player") {
                spawnPlayer.GetComponent<Mover>().Playmanager = playmanager;
                return spawnPlayer;
            }
            // These four are returned as they are, still inactive from Generate_Object unless a
            // caller has activated them.
            if (name == "ladder") {
                return spawnLadder;
            }
            if (name == "skull") {
                return spawnSkull;
            }

            if (name == "nameplate") {
                return spawnNameplate;
            }
            if (name == "ametisstone") {
                return spawnAmetisstone;
            }
            return null;
    }
    
    /// <summary>
    /// The name argument, not the object's own name, chooses the queue, so a wrong name files the
    /// object in another pool. An unrecognised name, including player, ladder, skull, nameplate or
    /// ametisstone, does nothing and leaves obj active.
    /// </summary>
    public void Return_Object(GameObject obj, string name)
    {
        if (name == "spider") {
            // Deactivating before queuing keeps every queued object idle, which Get_Object relies
            // on when it reactivates it.
            obj.SetActive(false);
            spawnSpider.Enqueue(obj);
        }
        else if (name == "poisonspider") {
            obj.SetActive(false);
            spawnPoisonSpider.Enqueue(obj);
        }
        else if (name == "queenspider") {
            obj.SetActive(false);
            spawnQueenSpider.Enqueue(obj);
        }
        else if (name == "babyspider") {
            obj.SetActive(false);
            spawnBabySpider.Enqueue(obj);
        }
        else if (name == "bat") {
            obj.SetActive(false);
            spawnBat.Enqueue(obj);
        }
        else if (name == "poisonbat") {
            obj.SetActive(false);
            spawnPoisonBat.Enqueue(obj);
        }
        else if (name == "zombie") {
            obj.SetActive(false);
            spawnZombie.Enqueue(obj);
        }
        else if (name == "mole") {
            obj.SetActive(false);
            spawnMole.Enqueue(obj);
        }
        else if (name == "ametis") {
            obj.SetActive(false);
            spawnAmetis.Enqueue(obj);
        }
        else if (name == "battery") {
            obj.SetActive(false);
            spawnBattery.Enqueue(obj);
        }
        else if (name == "knife") {
            obj.SetActive(false);
            spawnKnife.Enqueue(obj);
        }
        else if (name == "paintgun") {
            obj.SetActive(false);
            spawnPaintgun.Enqueue(obj);
        }
        else if (name == "ink") {
            obj.SetActive(false);
            spawnInk.Enqueue(obj);
        }
        else if (name == "riceball") {
            obj.SetActive(false);
            spawnRiceball.Enqueue(obj);
        }
        else if (name == "pill") {
            obj.SetActive(false);
            spawnPill.Enqueue(obj);
        }
        else if (name == "web") {
            obj.SetActive(false);
            spawnWeb.Enqueue(obj);
        }
        else if (name == "hole") {
            obj.SetActive(false);
            spawnHole.Enqueue(obj);
        }
    }

    /// <summary>
    /// Only empties the queues: no pooled GameObject is destroyed here, and the shared single
    /// instances keep their references. After this, Get_Object returns null for every pooled name
    /// until Generate_Object runs again.
    /// </summary>
    public void Delete_Object()
    {
        spawnSpider.Clear();
        spawnPoisonSpider.Clear();
        spawnQueenSpider.Clear();
        spawnBabySpider.Clear();
        spawnBat.Clear();
        spawnPoisonBat.Clear();
        spawnZombie.Clear();
        spawnMole.Clear();
        spawnAmetis.Clear();
        spawnBattery.Clear();
        spawnKnife.Clear();
        spawnPaintgun.Clear();
        spawnInk.Clear();
        spawnRiceball.Clear();
        spawnPill.Clear();
        spawnWeb.Clear();
        spawnHole.Clear();
        // Exposed through Delete; nothing in this class sets it back to false.
        allDelete = true;
    }

    /// <summary>
    /// Picks a weighted random name from the enemy or item prefabs, with each prefab's Percent as
    /// its weight; any other type gives null.
    /// </summary>
    public string Random_Spawn(string type)
    {
        if (type == "enemy") {
            int wantNum = 0;
            float totalPercent = 0f;
            // Weights come from the prefab array, not from pooled clones.
            float[] percentAmount = new float[enemy.Length];
            for (int k = 0; k < enemy.Length; k++) {
                float percentMonster = enemy[k].GetComponent<Enemy>().Percent;
                percentAmount[k] = percentMonster;
                totalPercent += percentMonster;
            }
            
            // Random.value lies in [0, 1], so the draw falls in [0, total]. For weights 50, 30 and
            // 20, a value of 0.7 gives 70; 70 > 50, so 50 is subtracted to leave 20, and 20 <= 30
            // selects index 1.
            float randomNum = Random.value * totalPercent;
            for (int k = 0; k < percentAmount.Length; k++) {
                // With <=, a draw exactly on a boundary goes to the earlier entry. If every weight
                // is 0, the draw is 0 and index 0 wins.
                if (randomNum <= percentAmount[k]){
                    wantNum = k;
                    break;
                }
                randomNum -= percentAmount[k];
            }
            // If the loop never breaks, wantNum stays 0 and the first prefab is chosen. The name
            // comes from Enemy.Name, while Generate_Object keys the pools by Object.Name, so the
            // two must agree for Get_Object to find a match.
            return enemy[wantNum].GetComponent<Enemy>().Name;
        }
       else if (type == "item") {
            int wantNum = 0;
            float totalPercent = 0f;
            float[] percentAmount = new float[item.Length];
            for (int k = 0; k < item.Length; k++) {
                float percentItem = item[k].GetComponent<Item>().Percent;
                percentAmount[k] = percentItem;
                totalPercent += percentItem;
            }

            float randomNum = Random.value * totalPercent;
            for (int k = 0; k < percentAmount.Length; k++) {
                if (randomNum <= percentAmount[k]){
                    wantNum = k;
                    break;
                }
                randomNum -= percentAmount[k];
            }
            return item[wantNum].GetComponent<Item>().Name;
       }
        return null;
    }

        /// <summary>
        /// Returns the item prefab itself, not a pooled clone, and dequeues nothing; "nameplate"
        /// gives the shared nameplate instance. The first matching name wins, and no match gives
        /// null.
        /// </summary>
        public GameObject Rental_Item(string wantItem)
        {
            if (wantItem == "nameplate") {
                return spawnNameplate;
            } 
            for (int k = 0; k < item.Length; k++) {
                if (item[k].GetComponent<Object>().Name == wantItem) {
                    return item[k];
                }
            }
            return null;
    }

    /// <summary>
    /// Must be set before Get_Object hands out enemies or the player, because its value is assigned
    /// to them at that moment.
    /// </summary>
    public PlayManager Playmanager { get => playmanager; set => playmanager = value; }
    /// <summary>
    /// Generate_Object sets this to true; StartManager sets it to false before loading the Game
    /// scene.
    /// </summary>
    public bool Generate { get => allGenerate;set=> allGenerate = value; }
    public bool Delete { get => allDelete; set => allDelete = value; }
    
}
