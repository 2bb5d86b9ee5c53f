/*
 * Declares an empty COM-visible Unit deriving from __Global, so that class's static members are
 * reachable through Unit.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.DirectoryServices;
using Microsoft.Win32;
using System.Security;
using System.ServiceProcess;
using System.Web;

using SBBzip2;
using SBBzip2Types;
using SBBzip2Utils;

namespace SBBzlib
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class Unit : __Global
    {
    }
}
