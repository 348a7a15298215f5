/*
 * Carries one notification's show time, text and tag, all set by the constructor.
 */
using System;

public class NotifParams
{
    public DateTime date;
    public string text;
    public string tag;

    public NotifParams(DateTime date, string text, string tag)
    {
        this.date = date;
        this.text = text;
        this.tag = tag;
    }
}
