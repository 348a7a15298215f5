/*
 * When enabled through the serialized flag, clears scheduled local notifications and, if the
 * stored next SOS date is still ahead, schedules one SOS notification at that date.
 */
using UnityEngine;

public class NotificationSOS : MonoBehaviour {
    
    public string notifString;

    [SerializeField] private bool _enable;

    void OnEnable() {
        CheckForNotif();
    }

    public void CheckForNotif() {
        if( !_enable ) {
            return;
        }

        var realDate = Data.I.pref_next_sos_available_date.val;

        LocalNotif.I.clear();
        if ( System.DateTime.Compare(System.DateTime.Now, realDate ) < 0 ) {
            AddNotif(realDate);
        }
    }

    void AddNotif( System.DateTime date ) {
        var notif = new NotifParams( date, notifString, "SOS" );
        LocalNotif.I.addNotif( notif );
    }
}
