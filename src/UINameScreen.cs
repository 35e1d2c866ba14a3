/*
 * Name-entry screen using UIScreen's behaviour unchanged.
 */
using UnityEngine;

public class UINameScreen : UIScreen
{

}
