/*
 * Reads the Java system properties http.proxyHost and http.proxyPort through Unity's Android
 * bridge and returns them as host:port, or null when either is unset or the Java call throws.
 */
using System;

using UnityEngine;

public class ProxyUtil
{
    //returns the proxy in "<ip>:<port>" format
    public static string GetSystemProxy(string url)
    {
        try
        {
            var systemClass = new AndroidJavaClass("java.lang.System");
            var proxyHost = systemClass.CallStatic<string>("getProperty", "http.proxyHost");
            var proxyPort = systemClass.CallStatic<string>("getProperty", "http.proxyPort");

            // A host without a port, or a port without a host, counts as no proxy.
            if (proxyHost != null && proxyPort != null)
            {
                return proxyHost + ":" + proxyPort;
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning("Retrieve proxy settings:" + e);
        }

        return null;
    }
}
