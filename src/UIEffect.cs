/*
 * Plays the break particle effects in turn, one per call, wrapping back to the first after the
 * last.
 */
using UnityEngine;

public class UIEffect : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem[] breakEffect;
    private int num;
    
    private void Awake()
    {
        num = 0;
    }
    
    public void On_Break_Effect()
    {
        breakEffect[num].Play();
        num++;
        if(num == breakEffect.Length)
        {
            num = 0;
        }
    }
}
