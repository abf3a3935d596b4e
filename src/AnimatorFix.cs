using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Resets the animator's Radius parameter from the ring's radius type each time the object is
/// enabled, so a looped animation does not keep a radius from an earlier game.
/// </summary>
public class AnimatorFix : MonoBehaviour //looped animation defines tans radius every start game, script set defined radius manually
{
    [SerializeField] private RingObject Objct;
    [SerializeField] private Animator Animator;

    private void OnEnable()
    {
        if (Objct.RingRadiusType == RingRadiusType.Internal)
        {
            // Internal maps to 1; every other radius type maps to 2.
            Animator.SetInteger("Radius",1);
        }
        else
        {
            Animator.SetInteger("Radius",2);
        }
    }
}
