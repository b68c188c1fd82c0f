/*
 * N5UIPopup subclass that adds no members of its own.
 */
using UnityEngine;

public class N5UIPopupTouch : N5UIPopup
{
}
