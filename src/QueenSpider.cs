/*
 * Spider that, once hp[0].fillAmount is exactly zero when Spider_Attacked runs, asks the
 * PlayManager to spawn four baby spiders on the tiles around it.
 */
using UnityEngine;

public class QueenSpider : Spider
{
    public override void Spider_Attacked()
    {
        if(hp[0].fillAmount == 0){
        // The (int) casts truncate toward zero: at (3.7, -2.4), baby spiders are requested at (3,
        // -1), (3, -3), (2, -2) and (4, -2).
        Vector3Int clonPos = Vector3Int.zero;
        clonPos.x = (int)this.transform.position.x;
        clonPos.y = (int)this.transform.position.y;
        clonPos.z = (int)this.transform.position.z;
        clonPos.y += 1;
        playmanager.Monster_Spawn(clonPos, "babyspider");

        clonPos = Vector3Int.zero;
        clonPos.x = (int)this.transform.position.x;
        clonPos.y = (int)this.transform.position.y;
        clonPos.z = (int)this.transform.position.z;
        clonPos.y -= 1;
        playmanager.Monster_Spawn(clonPos, "babyspider");
        
        clonPos = Vector3Int.zero;
        clonPos.x = (int)this.transform.position.x;
        clonPos.y = (int)this.transform.position.y;
        clonPos.z = (int)this.transform.position.z;
        clonPos.x -= 1;
        playmanager.Monster_Spawn(clonPos, "babyspider");

        clonPos = Vector3Int.zero;
        clonPos.x = (int)this.transform.position.x;
        clonPos.y = (int)this.transform.position.y;
        clonPos.z = (int)this.transform.position.z;
        clonPos.x += 1;
        playmanager.Monster_Spawn(clonPos, "babyspider");
       }
    }
}
