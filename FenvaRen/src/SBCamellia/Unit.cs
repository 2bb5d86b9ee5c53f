/*
 * Declares an empty COM-visible Unit that inherits from __Global without adding members, so its
 * statics are reachable as Unit members.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.DirectoryServices;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Security;
using System.ServiceProcess;
using System.Web;

using SBStrUtils;

namespace SBCamellia
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class Unit : __Global
    {
    }
}
