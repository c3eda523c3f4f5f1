/*
 * Names four animation modes: None, Random, Loop and PingPong.
 */
using UnityEngine;

public enum LightningBoltAnimationMode
{
    None,
    Random,
    Loop,
    PingPong
}
