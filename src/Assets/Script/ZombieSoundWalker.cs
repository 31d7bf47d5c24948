/*
 * A ZombieSound variant that adds nothing and keeps every base handler.
 */
using UnityEngine;

public class ZombieSoundWalker : ZombieSound {
}
