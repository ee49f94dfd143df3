/*
 * Bat enemy that, on each turn it is not resting, steps one tile toward the player when within
 * vision range and randomly otherwise. When a step fails while isAttack is set, it lunges in the
 * blocked direction instead. It can carry one stolen item shown in a UI image: Steal fills that
 * slot, and Enemy_Attacked drops the item on the bat's tile when its last health bar empties.
 */
using Cysharp.Threading.Tasks;
using System;
using UnityEngine;
using UnityEngine.UI;

public class Bat : Enemy
{
    [SerializeField] private Image stealItemImage;
    /// <summary>
    /// Name passed to PlayManager.Item_Spawn on death; it is null while the slot is empty.
    /// </summary>
    private string stealItemName;
    public override void Enemy_Awake() {
        isAttack = false;
        nearPlayer = false;
    }

    public override void Enemy_OnEnable() {
        stealItemImage.gameObject.SetActive(false);
        stealItemImage.sprite = null;
        stealItemName = null;
    }

    public override void Enemy_Start() {

    }

    public override void Enemy_Update() {
        
    }

    public override void Enemy_Move() {
        // Rest cycle: nowRestTime starts at 0, so the first call only reloads it. With restTime 3,
        // the bat then acts on three calls (3, 2, 1 before each decrement) and rests on the
        // fourth.
        if(nowRestTime > 0f) {

            int x = 0;
            int y = 0;
            bool isMove = false;

            nowRestTime--;

            if (VisionDistance >= (transform.position - SpawnPlayer.transform.position).magnitude) {
                nearPlayer = true;
            }
            else {
                nearPlayer = false;
            }

            if (nearPlayer) {

                // Chasing moves on one axis only. The bat moves vertically when the x positions
                // match exactly, going down when the player's y is equal or lower. Otherwise it
                // moves horizontally, with the sprite flipped to face the player.
                if (SpawnPlayer.transform.position.x == transform.position.x) {
                    if (SpawnPlayer.transform.position.y > transform.position.y) {
                        y = y + 1;
                    }
                    else {
                        y = y - 1;
                    }
                }
                else if (SpawnPlayer.transform.position.x > transform.position.x) {
                    x = x + 1;
                    render.flipX = false;
                }
                else {
                    x = x - 1;
                    render.flipX = true;
                }

                isMove = playmanager.Go_Tile(new Vector3Int((this.x + x), (this.y + y), (int)transform.position.z), "enemy", gameObject);
            }
            else {

                x = UnityEngine.Random.Range(-1, 2);

                if (x == 0) {
                    y = UnityEngine.Random.Range(-1, 2);
                }
                else {
                    if (x == -1) {
                        // 좌
                        render.flipX = true;
                    }
                    else {
                        // 우
                        render.flipX = false;
                    }
                    y = 0;
                }

                isMove = playmanager.Go_Tile(new Vector3Int((this.x + x), (this.y + y), (int)transform.position.z), "enemy", gameObject);
            }

            // On a failed step, the direction of the attempted move picks the lunge, checked as
            // up, down, left, then right. A (0,0) attempt starts none.
            if(isMove) {
                this.x += x;
                this.y += y;
                rigid.transform.position = new Vector2(this.x, this.y);
            }
            else {
                if (isAttack) {
                    if (y == 1) {
                        Attack("W").Forget();
                    }
                    else if (y == -1) {
                        Attack("S").Forget();
                    }
                    else if (x == -1) {
                        Attack("A").Forget();
                    }
                    else if (x == 1) {
                        Attack("D").Forget();
                    }
                }
            }
            
        }
        else {
            nowRestTime = restTime;
        }
    }

    /// <summary>
    /// Shifts the sprite half a tile toward the target for the 0.4 s attack animation. It then
    /// snaps back to the logical tile (x, y) and clears isAttack.
    /// </summary>
    private async UniTaskVoid Attack(string key) {
        anim.SetBool("attack", true);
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
        this.rigid.transform.position = new Vector2(this.x, this.y);
        isAttack = false;
    }

    public override void Enemy_Attacked() {
        // This runs after Enemy.Attacked has applied damage, so a zero first bar means this hit
        // killed the bat. The slot is cleared so the item drops only once.
        if(hp[0].fillAmount == 0f && stealItemImage.gameObject.activeSelf) {
            playmanager.Item_Spawn(GetPosition, stealItemName);

            stealItemImage.gameObject.SetActive(false);
            stealItemImage.sprite = null;
            stealItemName = null;
        }
    }

    public string ItemName { get => stealItemName; set => stealItemName = value; }

    public void Steal(Sprite objSprite, string objName) {
        // Only an empty slot with a non-null sprite is filled; a second theft is ignored rather
        // than replacing the first item.
        if (!stealItemImage.gameObject.activeSelf) {
            if (objSprite != null) {
                stealItemImage.gameObject.SetActive(true);
                stealItemImage.sprite = objSprite;
                stealItemName = objName;
            }
        }
    }
}
