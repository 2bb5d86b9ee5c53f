/*
 * Script modes valued 0 (none), 1 (each) and 2 (all) by declaration order.
 */
using System.Runtime.InteropServices;

namespace RoboFTPServer;

public enum ServerEvtScriptModes
{
    SESModeNone,
    SESModeEach,
    SESModeAll
}
