/*
 * Declares a COM-visible class that adds nothing to what it inherits from __Global.
 */
using System.Runtime.InteropServices;

namespace SBAES
{
[ComVisible(true)]
  public class Unit : __Global
  {
  }
}
