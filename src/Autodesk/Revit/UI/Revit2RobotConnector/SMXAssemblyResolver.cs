/*
 * Loads SMX assemblies that normal probing fails to find, taking them from a versioned folder
 * under Common Program Files.
 */
using System;

namespace Autodesk.Revit.UI.Revit2RobotConnector
{
  class SMXAssemblyResolver
  {
    public static string REX_DedicatedVersionName = "2020";

    public void Initialize()
    {
      // Removing the handler first keeps repeated Initialize calls from adding duplicate handlers.
      System.AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
      System.AppDomain.CurrentDomain.AssemblyResolve += new System.ResolveEventHandler(CurrentDomain_AssemblyResolve);
    }

    static System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, System.ResolveEventArgs args)
    {
      try
      {
        string strCMName = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles);
        // E.g. a request named "Lib, Version=..." looks for Lib.dll in the SMX\2020 folder; a null
        // return means it was not found there.
        string strFileName = strCMName + @"\Autodesk Shared\Structural\SMX\" + REX_DedicatedVersionName + @"\" + args.Name.Split(',')[0] + ".dll";
        if (System.IO.File.Exists(strFileName))
          return System.Reflection.Assembly.LoadFrom(strFileName);
      }
      catch (Exception)
      { }
      return null;
    }
  }
}
