/*
 * Holds one file load's path, request, callback, loaded flag and timestamp.
 */
using UnityEngine;
using System;

public class LoadItem
{
    public string file;
    public LoadCallback callback;
    public WWW www;
    public bool loaded;
    public DateTime lastModified;
}
