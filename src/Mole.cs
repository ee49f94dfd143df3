/*
 * Mole enemy that burrows when hit and resurfaces elsewhere. A surviving hit sets lurk, and
 * Enemy_Update then steps through animator states. From mole_idle it starts the in animation and
 * becomes unhittable via miss. When mole_in finishes, it leaves a hole, moves to a tile from
 * PlayManager and plays out; when mole_out finishes, it returns to idle. Enemy_Move only turns it
 * to face the player.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.UIElements;

public class Mole : Enemy {

    private bool lurk;

    public override void Enemy_Awake() {
        lurk = false;
    }

    public override void Enemy_Start() {
        
    }

    public override void Enemy_OnEnable() {
        lurk = false;
    }

    public override void Enemy_Update() {

        if(lurk) {
            if(anim.GetCurrentAnimatorStateInfo(0).IsName("mole_idle")) {
                anim.SetBool("idle", false);
                anim.SetBool("in", true);
                miss = true;
            }
            else if(anim.GetCurrentAnimatorStateInfo(0).IsName("mole_in")) {
                // A normalizedTime of 1 means the animation has played once through, so relocation
                // waits for the full dig.
                if(anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f) {
                    anim.SetBool("in", false);
                    Vector3Int spawnTile = Vector3Int.zero;
                    spawnTile.x = (int)transform.position.x;
                    spawnTile.y = (int)transform.position.y;
                    spawnTile.z = (int)transform.position.z;
                    playmanager.Object_Spawn(spawnTile, "hole");
                    GetPosition = playmanager.Get_Tile_Position("ground");
                    anim.SetBool("out", true);

                    miss = false;
                    lurk = false;
                }
            }
        }
        else {
            if (anim.GetCurrentAnimatorStateInfo(0).IsName("mole_out")) {
                if(anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f) {
                    anim.SetBool("out", false);
                    anim.SetBool("idle", true);
                }
            }
        }
    }

    public override void Enemy_Move() {
        if(transform.position.x < SpawnPlayer.transform.position.x) {
            render.flipX = false;
        }
        else if(transform.position.x > SpawnPlayer.transform.position.x) {
            render.flipX = true;
        }
        else {
            return;
        }
    }

    public override void Enemy_Attacked() {
        if (hp[0].fillAmount > 0f) {
            // Hits during the in or out animation do not queue another burrow.
            if (!anim.GetCurrentAnimatorStateInfo(0).IsName("mole_out") && !anim.GetCurrentAnimatorStateInfo(0).IsName("mole_in")) {
                lurk = true;
            }
        }
        else if(hp[0].fillAmount == 0f) {
            Vector3Int spawnTile = Vector3Int.zero;
            spawnTile.x = (int)transform.position.x;
            spawnTile.y = (int)transform.position.y;
            spawnTile.z = (int)transform.position.z;
            playmanager.Object_Spawn(spawnTile, "hole");
        }
    }
}
