/// <summary>
/// Three delegates, each reporting a file or context and a success flag.
/// </summary>
public delegate void DownloadCallback( string file, bool success );
public delegate void LoadCallback( string file, bool success );
public delegate void PostCallback( object context, bool success );
