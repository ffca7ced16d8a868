/*
 * Shows one stat row: the name as given and the amount passed through Formatter.Instance.Display
 * with the "N0" format.
 */
using Engine;
using UnityEngine;


namespace BERW
{
    public class StatInfoEntry : MonoBehaviour
    {
        [SerializeField]
        private UILabel nameLabel;
        [SerializeField]
        private UILabel amountLabel;

        public void Init(string name, int number)
        {
            nameLabel.text = name;
            amountLabel.text = Formatter.Instance.Display(number, "N0");
        }
    }
}
