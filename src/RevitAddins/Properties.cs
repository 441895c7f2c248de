/*
 * Version strings built from constants: Version becomes "2020.0.0.2", while AssemblyVersion fixes
 * the last part to 0, giving "2020.0.0.0" whatever Compilation is.
 */
namespace RevitAddins
{
  internal class Properties
  {
    public const string Major = @"2020"; 
    public const string Minor = @"0"; 
    public const string Patch = @"0"; 
    public const string Compilation = @"2"; 

    public const string Version = Major + "." + Minor + "." + Patch + "." + Compilation;

    public const string AssemblyVersion = Major + "." + Minor + "." + Patch  + ".0";

    public const string Company =   @"Example Software, Inc.";
    public const string Copyright = @"© 2018 Example Software, Inc. All rights reserved.";
    public const string Trademark = @"Example Software, Inc.";
  }
}
