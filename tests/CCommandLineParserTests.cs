/*
 * Checks how CCommandLineParser.ParseCommandLineArguments reads switches and how IsValid reports
 * problems through its ref string. The second argument acts as an internal-build flag: with false,
 * -standalone is not honored. Switch names match regardless of case, the input file is taken only
 * from the first argument, and the first -readable: value wins.
 */
using Xunit;

namespace OpennessInterface.Tests
{
    public class CCommandLineParserTests
    {
        [Fact]
        public void StandaloneOnlyInInternalBuilds()
        {
            string strDetails = "";
            // Without the internal flag -STANDALONE leaves Standalone false, so no mode is chosen
            // and IsValid fails; ShowUsage then returns null.
            CCommandLineParser external = CCommandLineParser.ParseCommandLineArguments(new[] { "p.ap15", "-STANDALONE" }, false);
            Assert.False(external.Standalone);
            Assert.False(external.IsValid(ref strDetails));
            Assert.Null(external.ShowUsage("app", "1"));

            CCommandLineParser internalBuild = CCommandLineParser.ParseCommandLineArguments(new[] { "p.ap15", "-STANDALONE", "-savetempfiles" }, true);
            Assert.True(internalBuild.Standalone);
            Assert.True(internalBuild.SaveIntermediateFiles);
            Assert.True(internalBuild.IsValid(ref strDetails));
            // A valid standalone run without -readable still passes a note back through strDetails
            // while returning true.
            Assert.Equal("No output file specified, defaulting to out.json", strDetails);
        }

        [Fact]
        public void InputFileMustComeFirst()
        {
            string strDetails = "";
            // The project path comes second here, so InputFile stays empty and validation reports
            // that as the error.
            CCommandLineParser parser = CCommandLineParser.ParseCommandLineArguments(new[] { "-standalone", "p.ap15" }, true);
            Assert.Equal("", parser.InputFile);
            Assert.False(parser.IsValid(ref strDetails));
            Assert.Equal("No input file provided.", strDetails);
        }

        [Fact]
        public void ReadableSwitchForms()
        {
            string strDetails = null;
            // Two -readable switches: the first, written in mixed case, sets OutputFile.
            CCommandLineParser named = CCommandLineParser.ParseCommandLineArguments(new[] { "p.ap15", "-standalone", "-Readable:tags.json", "-readable:other.json" }, true);
            Assert.Equal("tags.json", named.OutputFile);
            Assert.True(named.IsValid(ref strDetails));
            // A fully valid command leaves strDetails untouched, here still null.
            Assert.Null(strDetails);

            // An empty -readable: value falls back to out.json instead of failing.
            CCommandLineParser empty = CCommandLineParser.ParseCommandLineArguments(new[] { "p.ap15", "-standalone", "-readable:" }, true);
            Assert.Equal("out.json", empty.OutputFile);
            Assert.True(empty.IsValid(ref strDetails));
        }

        [Fact]
        public void SubscriberNeedsEndpoint()
        {
            string strDetails = "kept";
            CCommandLineParser parser = CCommandLineParser.ParseCommandLineArguments(new[] { "p.ap15", "-subscriber:net.pipe://localhost/a/b" }, false);
            Assert.Equal("net.pipe://localhost/a/b", parser.Endpoint);
            Assert.True(parser.IsValid(ref strDetails));

            // An empty -subscriber: value leaves Endpoint null; IsValid then fails without writing
            // a message, so strDetails still reads "kept".
            CCommandLineParser empty = CCommandLineParser.ParseCommandLineArguments(new[] { "p.ap15", "-subscriber:" }, true);
            Assert.Null(empty.Endpoint);
            Assert.False(empty.IsValid(ref strDetails));
            Assert.Equal("kept", strDetails);
        }
    }
}
