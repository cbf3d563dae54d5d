/*
 * Declares a one-method interface taking a URL, and a single-value enum.
 */
using System;

namespace WebGameShellNet10
{
    public interface InterfaceAutoStartForm
    {
        void OnGetAutoStartUrl(string url);
    }
    public enum NetPortUseEnum
    {
        AUTOSTART_WSH_XIYOU = 4773
    }
 }
