using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using Event = AndroidPlugin.GameServices.Events.Event;

//this script: à mettre sur un gameobject non supprimable, et non partie de la bulle (surement le game object BRAVONIX)
//car il écoute la synchro des quêtes, et met à jour les quêtes quand on le désire
//voir l'utilisation : L_Scene_GalaxyMap<O_Camera_Layer1>_QuestEvents

public class QuestEvents : MonoBehaviour {
    //ici, on met les quêtes dont on veut l'indexation
    //le nom de la quête doit etre une chaine de caractère
    //dans l'interface d'adge la référence à une quête doit pourvoir s'écrire [QuestEvent]mypropre nom dans le champ ref
    //attention, les prefs partent à 0 tandis que les quêtes partent à 1. On ajuste l'appelle ici à la fin avec +1 ou +2 si dépense partout
    public List<Props> propertiesSimple = new List<Props>();
    public List<PropsMoney> propertiesTransaction = new List<PropsMoney>();
    public List<PropsArray> propertiesArray = new List<PropsArray>();

    /// <summary>
    /// Yields simple, then array, then transaction properties, in that fixed order.
    /// </summary>
    public IEnumerable<PropRoot> properties
    {
        get {
            foreach (var p in propertiesSimple)
                yield return p;
            foreach (var p in propertiesArray)
                yield return p;

            foreach (var p in propertiesTransaction)
                yield return p;
        }
    }

    bool synchronized;

    //cette fonction est called lorsque la synchronisation avec google play a été effectuée avec succès
    //on stocke les valeurs
    void onSyncEvents(int code, List<Event> li)
    {
        // LateUpdate sends nothing until the first event result has arrived.
        synchronized = true;
        foreach (var p in properties)
        {
            // Each property is matched to events by its Android id. A property with no matching
            // event is never synchronized, so it never sends.
            var id = PluginScript.Instance.idandroid_of_event(p.vnt);
            foreach (var q in li)
                if (q.id == id)
                    p.Sync(q);
        }
    }

    [HideInInspector]
    public int changed;
    int lastSync;
    int lastFrame;

    //à chaque update, s'il y a eu un changmement de valeur, on applique les updates
    void LateUpdate()
    {
        if (!synchronized)
            return;

        // Applies only when the counter has stayed the same for one frame and is newer than the
        // last apply. For example, if changed reaches 3 in one frame and is still 3 the next, the
        // properties are applied once and lastSync becomes 3.
        if (lastFrame == changed && lastSync < changed)
        {
            lastSync = changed;
            foreach (var p in properties)
                p.apply();
        }
        
        lastFrame = changed;
    }

    void Start()
    {
        // On Amazon the properties are never started, so changes are neither counted nor sent.
        if (AndroidPlugin.Core.IsAmazon())
            return;

        if (AndroidPlugin.GameServices.isSignedIn())
            Connected();
        else
            CollectionEventManager.eventGameServices_onSignInSucceeded += Connected;

        // Reset before the properties start, because each Start reports its current value and
        // increments changed.
        changed = 0;

        foreach (var p in properties)
            p.Start(this);
    }

    //voici la fontion appelée juste après être ocnnecté avec google play
    void Connected()
    {
        AndroidPlugin.GameServices.Events.load(true);
        CollectionEventManager.eventGameServices_onQuestEventResult += onSyncEvents;
    }

    //une référence ne peut etre que de type simple, soit un int, soit un bool, soit un string (dateTime dans la mesure du possible aussi)
    //la donnée peut etre un simple int, ou une référence à une préférence de type scriptField. cf Vaisseau>L_Scene_GalaxyMap<Canvas>_Quest>O_Cursor_D_MoveTo2_or1>Scroll View>Viewport>O_Button>!1_On_Select>QuestEvents>Props
    public abstract class PropRoot
    {
        //ici, on met le nom de la quête. Pas son nom visible mais son réfférence dans android play. C'est de la fainéantise de la part des devs qui ont fait cet asset, mais on va pas refaire les choses à leur place
        [QuestEvent]
        public string vnt;
        protected QuestEvents q;
        public bool debug;

        /// <summary>
        /// Last value known to the server. Only the amount above it is sent.
        /// </summary>
        long exValue;
        bool synchronized;

        public abstract void Start(QuestEvents q);
        public abstract string name();

        static Action na;//permet de dire qu'on n'a pas de preference active

        /// <summary>
        /// Starts as a no-op so an apply before any change sends nothing. apply sets it to null
        /// once it has run.
        /// </summary>
        Action currentAction = () => { };

        //appelé à la lecture de la synchronisation resultat de q.OnLoaded
        public void Sync(Event evnt)
        {
            synchronized = true;
            exValue = evnt.value;
        }

        //currentAction decrit l'cation à faire quand il faudra synchroniser google play compte tenue de la valeur locale de la préférence
        //on met ici la préférence à jour
        public void changed(int i)
        {
            changed((long)i);
        }

        public void changed(long i)
        {
            q.changed++;

            // Only the latest value is kept and replaces any earlier pending action. Only
            // increases are sent: with exValue 5 and a new value 8, 3 is sent and exValue becomes
            // 8. A decrease sends nothing and leaves exValue unchanged.
            currentAction = () =>
            {
                if (i > exValue)//si la préférence a augmenté, on envoie les incréments
                {
                    PluginScript.Instance.SendServicesEvent(vnt, (int)(i - exValue));
                    exValue = i;
                }
            };
        }

        //quand la synchronisation est effectué, on a besoin des deux fonctions start et sync. Lorsque les deux sont effectués, on peut envoyer les informations si la valeur a changé
        public void apply()
        {
            // Before the first sync the pending action is kept and runs on the first apply after
            // it.
            if (synchronized)
            {
                if (currentAction != null)
                {
                    currentAction();
                    currentAction = null;
                }
            }
        }
    }

    //ScriptFieldPlayerPreference: une valeur se gagne une fois pour toute, du coup, uen valeur modifiée représente une nouvelle quête réussie
    [Serializable]
    public class Props : PropRoot
    {
        public ScriptFieldPlayerPreference pref;

        public override void Start(QuestEvents q)
        {
            this.q = q;
            pref.f.onchange += changed;
            changed(pref.f.val);
        }

        public override string name()
        {
            return pref.field;
        }
    }

    //PlayerPreferenceTransaction: à chaque fois qu'on gagne ou dépense, on a une nouvelle quête reussie.
    //la préférence ne compte pas ce qu'on dépense
    [Serializable]
    public class PropsMoney : PropRoot
    {
        public ScriptFieldPlayerPreferenceTransaction pref;
        [Header("on track soit ses dépenses, soit le cumul des gains d'argent")]
        public bool depense;

        public override void Start(QuestEvents q)
        {
            this.q = q;
            pref.f.onchange += changed_;
            changed_(pref.f.val);
        }

        public override string name()
        {
            return pref.field;
        }

        void changed_(int val)
        {
            // With depense, the amount spent is tracked. Otherwise spent + val is tracked, the
            // total ever gained: spent 40 and val 60 give 100.
            long apply = depense ? pref.f.spent : pref.f.spent + val;
            changed(apply);
        }
    }

    //ScriptFieldPlayerPreferenceArrayInt: à chaque case gagnée, on a un évennement. Ex: gagner un clique dans une grille de 4 cases. L'indice de la grille sera index.
    [Serializable]
    public class PropsArray : PropRoot
    {
        public ScriptFieldPlayerPreferenceArrayInt pref;
        public int index;

        public override void Start(QuestEvents q)
        {
            this.q = q;
            pref.f.onchange += changed_;
            // Reports the current value at start, then only changes to this slot.
            changed(pref.f[index]);
        }

        public void changed_(int i, int v)
        {
            // Changes to other slots of the array are ignored.
            if (i == index)
                changed(v);
        }

        public override string name()
        {
            return pref.field + "[" + index + "]";
        }
    }
}
