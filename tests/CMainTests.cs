/*
 * Runs CProgram.Main in-process with Console.Out redirected to a StringWriter, so tests can check
 * both the exit code and the printed text. Test parallelization is disabled for the assembly
 * because Console.SetOut and CClientInterface.nChunkSize affect the whole process.
 */
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OpennessInterface.Tests
{
    /// <summary>
    /// Runs the program's Main in this process and keeps what it printed.
    /// </summary>
    public static class CRunner
    {
        /// <summary>
        /// The original writer is restored in finally so a throwing Main does not leave the console
        /// redirected; strOutput is read only after that.
        /// </summary>
        public static int Run(out string strOutput, params string[] args)
        {
            TextWriter original = Console.Out;
            StringWriter writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                return CProgram.Main(args);
            }
            finally
            {
                Console.SetOut(original);
                strOutput = writer.ToString();
            }
        }
    }

    public class CMainTests
    {
        [Fact]
        public void InvalidCommandPrintsUsage()
        {
            int nExit = CRunner.Run(out string strOutput, "-standalone");
            Assert.Equal((int)eExtractorStatus.Invalid_Command, nExit);
            Assert.Contains("No input file provided.", strOutput);
            Assert.Contains("Usage:", strOutput);
        }

        [Fact]
        public void UnsupportedExtensionFailsToInitialize()
        {
            // The .ap99 extension matches no installation, so Main fails at initialization after
            // it has printed the default-output note.
            int nExit = CRunner.Run(out string strOutput, "plant.ap99", "-standalone");
            Assert.Equal((int)eExtractorStatus.Openness_Initialize_Failed, nExit);
            Assert.Contains("No output file specified, defaulting to out.json", strOutput);
            Assert.Contains("STATUS_COMPLETE_ERROR: No Openness installation supports .ap99 projects.", strOutput);
        }
    }
}
