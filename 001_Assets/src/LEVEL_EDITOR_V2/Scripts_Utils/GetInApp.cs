/*
 * InAppRef stores only an index into PluginScript.Instance.listInApp and reads the identifier,
 * title, description and paid state from that entry on every access. The index must therefore be
 * valid whenever a member is used.
 */
using UnityEngine;
using System;


[System.Serializable]
public class InAppRef
{

    public int index;

    public PluginProps.InApp prop { get { return PluginScript.Instance.listInApp[index]; } }

    public string id { get { return prop.identifier; } }
    public string description { get { return prop.description.str; } }
    public string title { get { return prop.title.str; } }
    public void showBuyFeature(string developerPayload)
    {
        // Passes id, title and description with the payload, while BuyFeature below sends only the
        // id and payload.
        PluginScript.Instance.showBuyFeature(id,title,description, developerPayload);
    }

    public void BuyFeature(string developerPayload)
    {
        PluginScript.Instance.BuyFeature(id, developerPayload);
    }


    public bool paid { get { return prop.paid; } }
}
