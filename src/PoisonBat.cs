/*
 * Bat subtype with no members of its own, so every behaviour comes from Bat.
 */
using UnityEngine;

public class PoisonBat : Bat
{

}
