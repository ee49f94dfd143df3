/*
 * Enemy that, on each move tick, steps one tile toward the player when within VisionDistance and
 * wanders randomly otherwise, lunging at a blocked tile when isAttack is set. Movement goes
 * through PlayManager.Go_Tile, and x and y change only when it accepts the tile. When its first
 * health bar is empty, Replay revives it after five seconds.
 */
using UnityEngine;
using Cysharp.Threading.Tasks;
using TMPro;
using System;

public class Zombie : Enemy
{   
    public override void Enemy_Awake()
    {
        isAttack = false;
        nearPlayer = false;
        isReturn = false;
    }

    public override void Enemy_Start()
    {

    }

    public override void Enemy_OnEnable()
    {

    }

    public override void Enemy_Update()
    {

    }

    public override void Enemy_Move()
    {
        // Each call with a positive counter moves once and decrements it, and the call that finds
        // zero only reloads restTime. With restTime 3 and a full counter, the zombie moves on
        // three calls and skips the fourth.
        if(nowRestTime>0)
        {
            int moveX = 0;
            int moveY = 0;
            bool isMove = false;

            nowRestTime--;

            if(VisionDistance >= (transform.position - SpawnPlayer.transform.position).magnitude)
            {
                nearPlayer = true;
            }
            else
            {
                nearPlayer = false;
            }

            if(nearPlayer)
            {
                
                // Chasing moves along one axis only: vertically when exactly in the player's
                // column, otherwise horizontally, facing the direction of the move.
                if(SpawnPlayer.transform.position.x == transform.position.x)
                {
                    if(SpawnPlayer.transform.position.y > transform.position.y)
                        moveY ++;
                    else
                        moveY --;
                }
                else if(SpawnPlayer.transform.position.x > transform.position.x)
                {
                    moveX ++;
                    render.flipX = false;
                }
                else
                {
                    moveX --;
                    render.flipX = true;
                }

                isMove = playmanager.Go_Tile(new Vector3Int(x + moveX, y + moveY, (int)transform.position.z), "enemy", this.gameObject);
            }
            else
            {
                // Integer Random.Range excludes its upper bound, so this gives -1, 0 or 1. A
                // vertical step is drawn only when moveX is 0, so moves are never diagonal and can
                // be (0, 0).
                moveX = UnityEngine.Random.Range(-1, 2);

                if(moveX == 0)
                    moveY = UnityEngine.Random.Range(-1, 2);
                else
                {
                    if(moveX == -1)
                        render.flipX = true;
                    else
                        render.flipX = false;
                    
                    moveY = 0;
                }

                isMove = playmanager.Go_Tile(new Vector3Int(x + moveX, y + moveY, (int)transform.position.z), "enemy", this.gameObject);  
            }           
            
            if(isMove)
            {
                x += moveX;
                y += moveY;
                rigid.transform.position = new Vector2(x, y);
            }
            else
            {
                // A refused move becomes an attack in the attempted direction, with vertical
                // checked first; a (0, 0) attempt attacks nothing.
                if(isAttack)
                {
                    if(moveY == 1)
                    {
                       
                        Attack("W").Forget();
                    }
                    else if(moveY == -1)
                    {
                        Attack("S").Forget();
                    }
                    else if(moveX == -1)
                    {
                        Attack("A").Forget();
                    }
                    else if(moveX == 1)
                    {
                        Attack("D").Forget();
                    }

                }
            }

        }
        else
        {
            nowRestTime = restTime;
        }
    }

    /// <summary>
    /// Lunges half a tile toward key and plays the attack animation for 0.4 seconds. It then snaps
    /// back to the tile and clears isAttack, so each arming gives one attack.
    /// </summary>
    async UniTaskVoid Attack(string key)
    {
        anim.SetBool("attack", true);
        if(key == "W")
        {
            rigid.transform.position = new Vector2(x, y + 0.5f);
        }   
        else if(key == "A")
        {
            rigid.transform.position = new Vector2(x - 0.5f, y);
        }   
        else if(key == "S")
        {
            rigid.transform.position = new Vector2(x, y - 0.5f);
        }   
        else if(key == "D")
        {
            rigid.transform.position = new Vector2(x + 0.5f, y);
        }             
        await UniTask.Delay(TimeSpan.FromSeconds(0.4f));
        anim.SetBool("attack", false);
        rigid.transform.position = new Vector2(x, y);

        isAttack = false;
    }

    /// <summary>
    /// After five seconds, clears haveAmetis, calls Hp_Recovery(-1f), turns off the die animation,
    /// clears isDie and restores sorting order 2.
    /// </summary>
    async UniTaskVoid Replay()
    {
        await UniTask.Delay(TimeSpan.FromSeconds(5));
        haveAmetis = false;
        Hp_Recovery(-1f);
        anim.SetBool("die", false);
        isDie = false;
        render.sortingOrder = 2;
    }

    /// <summary>
    /// Starts the revival only when the first health image's fillAmount is exactly zero.
    /// </summary>
    public override void Enemy_Attacked()
    {
        if(hp[0].fillAmount == 0)
        {
            Replay().Forget();
        }
    }

    
}
