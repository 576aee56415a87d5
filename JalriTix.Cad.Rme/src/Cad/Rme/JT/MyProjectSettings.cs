/*
 * Carries project settings as a single string in Configs.
 */
namespace JalriTix.Cad.Rme.JT
{
    public  class MyProjectSettings
    {
        public string Configs { get; set; }
    }
}
