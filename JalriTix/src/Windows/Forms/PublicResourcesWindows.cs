/*
 * Fixed English prompt texts; each property builds its string on every read and starts with two
 * Environment.NewLine breaks.
 */
using System;
namespace JalriTix.Windows.Forms {
 public static class PublicResourcesWindows {
  public static string MboxCreateIndexFile{get {return Environment.NewLine+Environment.NewLine+"Do you want to create a new Indexfile?"+Environment.NewLine+Environment.NewLine+"Actually a Indexfile does not exist! System is starting now a Dialog to create a new Indexfile";}}
  public static string dlgContinue{get {return Environment.NewLine+Environment.NewLine+"Do you want to proceed?";}}
 }
}
