/*
 * Declares a StateMachineBehaviour subclass that overrides no callbacks and adds no state.
 */
using UnityEngine;

public class ResetBool : StateMachineBehaviour
{
}
