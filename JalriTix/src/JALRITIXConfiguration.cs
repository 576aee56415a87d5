/*
 * Creates one Manager on the first ConfigMan read and returns that same instance afterwards.
 */
using JalriTix.ConfigManager;
namespace JalriTix {
 public static class JALRITIXConfiguration {
  private static Manager _configMan;
  public static Manager ConfigMan {get {
   if(_configMan==null) {return _configMan=new Manager();}else {
 return _configMan;}}}
 }
}
