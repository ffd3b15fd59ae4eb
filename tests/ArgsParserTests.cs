/*
 * Checks that ArgsParser throws ArgumentException on a bad port, and that from the sample's start
 * line it creates a missing working folder and reads the project names in upper case. WithArgument
 * edits that start line for these tests and the program tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterLib;
using Xunit;

namespace SetAllParameter.Tests
{
    public class ArgsParserTests
    {
        [Theory]
        [InlineData("-po", "port")]
        [InlineData("-po", "65536")]
        public void BadStartArgumentsAreRefused(string option, string value)
        {
            Assert.Throws<ArgumentException>(() => new ArgsParser(WithArgument(option, value).ToArray()));
        }

        [Fact]
        public void WorkingFolderThatDoesNotExistIsCreated()
        {
            string workingFolder = Path.Combine(Sample.Root, "new", "working");

            ArgsParser parser = new ArgsParser(WithArgument("-wf", workingFolder).ToArray());

            Assert.True(Directory.Exists(workingFolder));
            // The start line holds -cj pjt0001 and -j mypjt, so these checks show that both values
            // come back upper-cased.
            Assert.Equal("PJT0001", parser.ProjectId);
            Assert.Equal("MYPJT", parser.SubProjectName);
        }

        /// <summary>
        /// The sample's start line with the option's value replaced, or without the option when value is null.
        /// </summary>
        internal static List<string> WithArgument(string option, string value)
        {
            List<string> args = Sample.StartArgs();
            // The option must be in the start line. Otherwise IndexOf gives -1 and RemoveRange(-1,
            // 2) throws.
            int index = args.IndexOf(option);
            if (value == null)
            {
                args.RemoveRange(index, 2);
            }
            else
            {
                args[index + 1] = value;
            }
            return args;
        }
    }
}
