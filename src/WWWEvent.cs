/*
 * Event arguments that carry a single WWW request to their handlers.
 */
using System;
using UnityEngine;

public class WWWEvent : EventArgs
{
    public WWW www;

    public WWWEvent(WWW www)
    {
        this.www = www;
    }
}
