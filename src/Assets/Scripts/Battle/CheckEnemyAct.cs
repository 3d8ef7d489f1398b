/*
 * Builds a hover text about the current enemy and shows it in the shared description panel: its
 * name, its HP out of max HP, and one line for each card in its hand. On touch devices, a click
 * does the same thing, because there is no hover there. Moving the pointer away closes the panel.
 */
using UnityEngine;

public class CheckEnemyAct : TouchableBehavior
{
    public override void OnMouseOnEvent()
    {
        // Nothing is shown outside a battle, or while there is no enemy battler.
        if (BattleController.Instance != null && BattleController.Instance.EnemyBattler != null)
        {
            string desc = string.Format("<color=#FB0>{0}</color> HP {1}/{2}\n",
                            BattleController.Instance.EnemyBattler.DispName,
                            BattleController.Instance.EnemyBattler.HP,
                            BattleController.Instance.EnemyBattler.MaxHP);

            foreach (var s in BattleController.Instance.EnemyBattler.CardList.HandCards)
            {
                Debug.Log("Acted Card = " + s.CardID);
                var m = s.ThisMaster();
                // Each line shows the card's remaining turns over its default count, then the
                // card's action text in a small size. The remaining-turns number is drawn in red
                // when it is 1 or less.
                desc += string.Format("{0} @{1}/{2}Turn <size=14>{3}</size>\n",
                      m.DispName,
                      (s.TurnCount <= 1) ? "<color=#F00>" + s.TurnCount + "</color>" : s.TurnCount.ToString(),
                      s.DefaultCount,
                      m.TextForEnemyAction());
            }
            DescPanel.OpenDesc(desc);
        }
    }

    public override void OnClickEvent()
    {
        if (GameData.TouchDevice)
        {
            OnMouseOnEvent();
        }
    }

    public override void OnMouseOutEvent()
    {
        DescPanel.CloseDesc();
    }
}
