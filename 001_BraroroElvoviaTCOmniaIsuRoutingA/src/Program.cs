using System.Threading.Tasks;
using Braroro.Elvovia.TC.Libs.MicroserviceChassis;

namespace Braroro.Elvovia.TC.Omnia.IsuRoutingAdapter
{
    /// <summary>
    /// Main Program Class
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Main Application Entry Method
        /// </summary>
        /// <param name="args">Command line Arguments</param>
        public static async Task Main(string[] args) =>

            // Run Asp.Net web service with .net core
            await ServiceProgram.Main(DependencyFactory.Instance, args);
    }
}
