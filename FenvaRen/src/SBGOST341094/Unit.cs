/*
 * Exposes the shared helpers of __Global under the name Unit.
 */
using System.Runtime.InteropServices;

namespace SBGOST341094
{
  [ComVisible(true)]
  public class Unit : __Global
  {
  }
}
