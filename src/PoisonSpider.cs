/*
 * Spider subtype with no members, so it keeps Spider's movement, chasing and lunge attack
 * unchanged.
 */
using UnityEngine;

public class PoisonSpider : Spider
{

}
