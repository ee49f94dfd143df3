/*
 * Grid enemy behaviour shared by spider types. Enemy hooks forward to Spider_ virtual hooks, and
 * Enemy_Move steps at most one tile per call, chasing the player inside VisionDistance and
 * wandering otherwise. Each step is requested from playmanager.Go_Tile; when it is refused while
 * isAttack is set, Attack plays a short lunge and then clears isAttack. nowRestTime and restTime
 * set the pace of the moves.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Random = UnityEngine.Random;

public class Spider : Enemy
{
    public override void Enemy_Awake() {
        isAttack = false;
        nearPlayer = false;
        Spider_Awake(); 
    }
    public override void Enemy_Start() { Spider_Start(); }

    public override void Enemy_OnEnable() { Spider_OnEnable(); }
    public override void Enemy_Update() { Spider_Update(); }

    public override void Enemy_Move()
    {
        // Counts down each call: with restTime 3, calls move while nowRestTime is 3, 2 and 1, and
        // the call that finds 0 only resets it to 3, so every fourth call is idle.
        if (nowRestTime > 0) {
            int newX = 0;
            int newY = 0;
            nowRestTime -= 1;

            // Straight-line distance to the shared player; SpawnPlayer has to be set, which
            // Get_Object does on checkout.
            if (VisionDistance >= (this.transform.position - SpawnPlayer.transform.position).magnitude) {
                nearPlayer = true;
            }
            else {
                nearPlayer = false;
            }

            bool isMove;
            if (nearPlayer) {
                // Uses exact float equality, so a vertical step happens only when the x positions
                // match, and the chase closes the x gap first. An equal y also falls into newY -1.
                if (SpawnPlayer.transform.position.x == this.transform.position.x) {
                    if (SpawnPlayer.transform.position.y > this.transform.position.y) {
                        newY += 1;
                    }
                    else {
                        newY -= 1;
                    }
                }
                else if (SpawnPlayer.transform.position.x > this.transform.position.x) {
                    newX += 1;
                    render.flipX = false;
                }
                else {
                    newX -= 1;
                    render.flipX = true;
                }
                isMove = playmanager.Go_Tile(new Vector3Int(x + newX, y + newY, (int)this.transform.position.z), "enemy", this.gameObject);
            }
            else {
                // Integer Random.Range excludes the top value, giving -1, 0 or 1; when newX is 0,
                // newY can also be 0, so the spider may stay where it is.
                newX = Random.Range(-1,2);
                if (newX == 0) {
                    newY = Random.Range(-1, 2);
                }
                else if (newX == -1) {
                    render.flipX = true;
                    newY = 0;
                }
                else {
                    render.flipX = false;
                    newY = 0;
                }
                isMove = playmanager.Go_Tile(new Vector3Int(x + newX, y + newY, (int)this.transform.position.z), "enemy", this.gameObject);
            }
            // x and y change only after Go_Tile accepts the tile, which keeps them on the grid
            // position the manager approved.
            if (isMove) {
                x += newX;
                y += newY;
                rigid.transform.position = new Vector2(x, y);
            }
            else if(isAttack){
                // The direction is read back from newX and newY; a (0, 0) step triggers no attack.
                if (newY == 1) {
                    Attack("W").Forget();
                }
                else if (newY == -1) {
                    Attack("S").Forget();
                }
                else if (newX == -1) {
                    Attack("A").Forget();
                }
                else if (newX == 1) {
                    Attack("D").Forget();
                }
            }
        } else {
            nowRestTime = restTime;
        }
    }

    /// <summary>
    /// Lunges half a tile toward the key's direction for 0.4 seconds, then snaps back to (x, y) and
    /// clears isAttack; Forget starts it without Enemy_Move waiting for it.
    /// </summary>
    async UniTaskVoid Attack(string key)
    {
        anim.SetBool("attack",true);
        if (key == "W") {
            rigid.transform.position = new Vector2(x, y + 0.5f);
        }
        else if (key == "A") {
            rigid.transform.position = new Vector2(x - 0.5f, y);
        }
        else if (key == "S") {
            rigid.transform.position = new Vector2(x, y - 0.5f);
        }
        else if (key == "D") {
            rigid.transform.position = new Vector2(x + 0.5f, y);
        }
        await UniTask.Delay(TimeSpan.FromSeconds(0.4f));

        anim.SetBool("attack", false);
        rigid.transform.position = new Vector2(x, y);
        isAttack = false;
    }

    public override void Enemy_Attacked() { Spider_Attacked(); }
    public virtual void Spider_Awake() { }
    public virtual void Spider_OnEnable() { }
    public virtual void Spider_Start() { }
    public virtual void Spider_Update() { }
    public virtual void Spider_FixedUpdate() { }

    public virtual void Spider_Attacked() { }
}
