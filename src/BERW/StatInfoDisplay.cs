/*
 * Lists name and amount rows in a UITable by cloning a template entry that Awake hides.
 */
using Engine;
using UnityEngine;


namespace BERW
{
    public class StatInfoDisplay : MonoBehaviour
    {
        [SerializeField]
        private UITable table;
        [SerializeField]
        private StatInfoEntry entryTemplate;

        private void Awake()
        {
            entryTemplate.gameObject.SetActive(false);
        }

        public void AddItem(string name, int amount)
        {
            var newEntry = Instantiate(entryTemplate.gameObject);
            // SetParent keeps the world scale, so localScale is reset to one afterwards;
            // Reposition then lays out the table including the new row.
            newEntry.transform.SetParent(entryTemplate.transform.parent);
            newEntry.transform.localScale = Vector3.one;
            newEntry.name = name;
            newEntry.SetActive(true);

            var entry = newEntry.GetComponent<StatInfoEntry>();
            entry.Init(name, amount);

            table.Reposition();
        }
    }
}
