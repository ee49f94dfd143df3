/*
 * Baby spider that wanders one random tile per turn and, after a set number of successful moves,
 * spawns a "spider" monster on its own tile and deactivates itself. Enemy_Move counts the moves
 * PlayManager.Go_Tile accepts, and Spider_Update checks that count every frame.
 */
using Cysharp.Threading.Tasks;
using System;
using UnityEngine;
using UnityEngine.UIElements;

public class BabySpider : Spider {

    /// <summary>
    /// Number of accepted moves before the swap; at 0 the swap happens on the first Spider_Update.
    /// </summary>
    [SerializeField] private int revolutionCount;

    private int moveCount;

    public override void Spider_Awake() {
        moveCount = 0;
        haveAmetis = false;
    }

    public override void Spider_OnEnable() {
        moveCount = 0;
    }

    public override void Spider_Update() {
        if(moveCount >= revolutionCount) {
            Vector3Int spawnTile = Vector3Int.zero;
            spawnTile.x = (int)transform.position.x;
            spawnTile.y = (int)transform.position.y;
            spawnTile.z = (int)transform.position.z;
            moveCount = 0;
            playmanager.Monster_Spawn(spawnTile, "spider");
            gameObject.SetActive(false);
        }
        
    }

    public override void Enemy_Move() {

        int x = 0;
        int y = 0;

        // x is drawn from -1..1 because the int Range excludes 2, and y is rolled only when x is
        // 0. Steps are therefore never diagonal, and a (0,0) attempt is possible.
        x = UnityEngine.Random.Range(-1, 2);

        if(x == 0) {
            y = UnityEngine.Random.Range(-1, 2);
        }
        else {
            if(x == -1) {
                // 좌
                render.flipX = true;
            }
            else {
                // 우
                render.flipX = false;
            }
            y = 0;
        }

        if(playmanager.Go_Tile(new Vector3Int(this.x + x, this.y + y, (int)transform.position.z), "enemy", gameObject)) {
            moveCount++;
            this.x += x;
            this.y += y;
            rigid.transform.position = new Vector2(this.x, this.y);
        }
    }
}
