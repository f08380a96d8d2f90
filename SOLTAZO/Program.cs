using System;

namespace SOLTAZO
{
    /// <summary>
    /// Runs a command file with a SOLTAZO variant: SOLTAZO &lt;Acadian|Newfoundland&gt; &lt;command file&gt;
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            try
            {
                CommandableRuntime.Load(args[0]).RunCommandFile(args[1]);
            }
            catch (Exception e)
            {
                CommandableRuntime.HandleException(e);
            }
            return Environment.ExitCode;
        }
    }
}
