using System;
using System.IO;

namespace FenvaRen.Schedule
{
  /// <summary>
  /// Permissions come from access checks on IniPath\Group\Name.ini. If that file is missing, the
  /// nearest existing parent folder is checked instead.
  /// </summary>
  public class PermissionsManager
  {
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="group">Scheduling group</param>
    /// <param name="name">task name</param>
    public PermissionsManager(string group, string name = null)
    {
      Name = name;
      Group = group;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="inkey">jobkey to use</param>
    public PermissionsManager(Quartz.JobKey inkey)
    {
      Name = inkey.Name;
      Group = inkey.Group;
    }

    /// <summary>
    /// Task Name
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Scheduling Group
    /// </summary>
    public string Group { get; set; }

    /// <summary>
    /// Determin if a path exists
    /// </summary>
    /// <param name="path">path to check</param>
    /// <returns>true if exists</returns>
    private bool PathExists(string path)
    {
      try
      {
        System.IO.File.GetAttributes(path);
        return true;
      }
      catch (FileNotFoundException)
      {
        return false;
      }
      catch (DirectoryNotFoundException)
      {
        return false;
      }
      catch (Exception)
      {
        // Errors other than not-found, such as access denied, count as existing. The walk stops
        // there and the access check decides.
        return true;
      }
    }

    /// <summary>
    /// confirm the file permissions
    /// </summary>
    /// <param name="required">permission to confirm</param>
    /// <returns>true if the required access is allowed</returns>
    public bool CheckAccess(Permission required)
    {
      string szKeyFile = ScheduleStore.Store.IniPath;
      // Name is used only together with Group. Example: Group "G" and Name "N" give
      // IniPath\G\N.ini, then IniPath\G, then IniPath if those are missing.
      if (Group != null && Group.Length > 0)
      {
        szKeyFile = Path.Combine(szKeyFile, Group);
        if (Name != null && Name.Length > 0)
          szKeyFile = Path.Combine(szKeyFile, Name + ".ini");
      }
      while (!PathExists(szKeyFile))
      {
        szKeyFile = Path.GetDirectoryName(szKeyFile);
        // An empty parent means the walk found no existing path.
        if (szKeyFile.Length == 0)
          throw new IOException("Could not resolve permissions path");
      }

      // The Permission value is passed as a raw uint access mask.
      return Win32.CheckPathAccess(szKeyFile, (uint)required, false);
    }

    /// <summary>
    /// Return TRUE if put/get to sftp, Compatibility with FTPToolbox
    /// </summary>
    public bool Execute { get { return CheckAccess(Permission.Execute); } }
    public bool Read { get { return CheckAccess(Permission.Read); } }
    public bool Delete { get { return CheckAccess(Permission.Delete); } }
    public bool Write { get { return CheckAccess(Permission.Write); } }
    public bool Grant { get { return CheckAccess(Permission.Grant); } }
  }
}
