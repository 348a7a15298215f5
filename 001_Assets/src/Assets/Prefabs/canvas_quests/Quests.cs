/*
 * Quest list whose items add display data for the quests screen.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Quests : QuestsEngine<Quests.ItemAddon> {
    [System.Serializable]
    public class ItemAddon : QuestsEngineItem {
        [prefix_translation_key("quests_")] 
        public TranslatedString descr;
        public Sprite recompense_money;
        public Sprite illustration;
        public string complement;
        public bool remiseAZero = true;
        public int i_ennemy = -1;

        /// <summary>
        /// Base returns null, so QuestsItem builds no quest card unless a subclass overrides this.
        /// </summary>
        public virtual RouletteShop.ItemConfig itemConfig { get { return null; } }
        public virtual string title(int expected) {
            // Example: "Get %1$d %2$d" with expected 10 and complement "stars" gives "Get 10
            // stars".
            string s = descr.str.Replace("%1$d", expected.ToString()).Replace("%2$d", complement);
            return s;
        }
    }

}
