/*
 * Each frame stores the negated vertical scroll delta as the pinch amount.
 */
using UnityEngine;

public class InputPinch : MonoBehaviour
{
    public float DeltaPinch { get; private set; }

    private void Update()
    {
        DeltaPinch = -Input.mouseScrollDelta.y;
    }
}
