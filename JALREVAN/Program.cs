using System;
using System.Windows.Forms;

namespace JALREVAN {

    internal static class Program {

        /// <summary>
        /// The first argument is MaxEnvases, 500 when none is given.
        /// </summary>
        [STAThread]
        private static void Main(string[] args) {
            int MaxEnvases = args.Length > 0 ? int.Parse(args[0]) : 500;
            Application.Run(new Mantenaince(MaxEnvases));
        }
    }

}
