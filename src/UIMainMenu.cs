/*
 * Main menu screen using UIScreen's behaviour unchanged.
 */
using UnityEngine;

public class UIMainMenu : UIScreen
{
}
