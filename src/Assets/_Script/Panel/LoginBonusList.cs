/*
 * Grid panel for login bonus rows that adds nothing to GridPanelBase.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginBonusList : GridPanelBase {
}
