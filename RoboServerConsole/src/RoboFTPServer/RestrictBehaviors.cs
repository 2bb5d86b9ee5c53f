/*
 * Three restriction modes with implicit values 0, 1 and 2 in declaration order.
 */
using System.Runtime.InteropServices;

namespace RoboFTPServer;

public enum RestrictBehaviors
{
    RestrictNone,
    RestrictExcept,
    RestrictOnly
}
