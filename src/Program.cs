/*
 * Scans files under the current directory whose names match a search pattern, pulls tagged lines
 * out of them, and builds an HTML test report from the tags. Main finds the files, ParseOneFile
 * reads each one line by line, and GetTaggedLine extracts the text after a tag. All files feed one
 * shared Data instance, so topics and duplicate-ID checks span every file. A level-1 tag opens a
 * topic, a level-2 tag opens a subtopic under it, and description and ID tags attach to whichever
 * was opened last.
 */
using System;
using System.IO;

namespace TestReportGenerator
{
    static class Program
    {
        static Data _data = new Data();
        /// <summary>
        /// Every tag starts with "@@", which ParseOneFile uses as a quick filter before trying the
        /// tags one by one.
        /// </summary>
        static string level1TestTag = "@@L1";
        static string level2TestTag = "@@L2";
        static string descriptionTag = "@@d";
        static string idTag = "@@I";

        enum PASSFAIL { PASS, FAIL };

        //=============================================================//
        //=============================================================//
        static void Main(string[] args)
        {
            Console.WriteLine("Test Report Generator          Example Software, Inc.");

            bool okay;
            // Only the first argument is used; extra ones are ignored.
            okay = args.Length >= 1;
            if (!okay)
            {
               Console.WriteLine("");
               Console.WriteLine("    This program generates a test report");
               Console.WriteLine("    from tags embedded into the test files");
               Console.WriteLine("");
               Console.WriteLine("");
               Console.WriteLine("ERROR:  The required command line options are missing!");
               Console.WriteLine("");
               Console.WriteLine("USAGE:");
               Console.WriteLine("   TestReportGenerator  <FileSearchString>");
               Console.WriteLine("");
               Console.WriteLine("WHERE:");
               Console.WriteLine("   FileSearchString    Is a standard search string such as *.c");
               Console.WriteLine("");
               Console.WriteLine("EXAMPLE:");
               Console.WriteLine("   TestReportGenerator  *.ETpuCommand");
               Console.WriteLine("");
               Console.WriteLine("   Searches all files with the file suffix 'ETpuCommand' for embedded tags");
               Console.WriteLine("   and uses those tags to generate a test report");
            }
            else
            {
               string fileSearchCriteria = args[0];

               try
               {
                  string[] fileList;
                  // Searches the current directory and all subdirectories. An exception stops the
                  // remaining files, but the report is still written from whatever was parsed.
                  fileList = Directory.GetFiles(@".", fileSearchCriteria, SearchOption.AllDirectories);
                  foreach (string fileName in fileList)
                  {
                     ParseOneFile(fileName);
                  }
               }
               catch (Exception e)
               {
                  Console.WriteLine("The process failed: {0}", e.ToString());
               }


               // The report always goes to TestReport.html in the current directory, replacing any
               // earlier one.
               _data.CreateHtmlReport("TestReport.html");
            }

        }
        //=============================================================//
        //=============================================================//
        static void ParseOneFile(string fileName)
        {
            // fileLine becomes 1-based after the increment below. topicLevel is -1 until a level-1
            // tag is seen, and being local it stops a new file from attaching subtopics or
            // descriptions to the previous file's topics. topicId records whether the current
            // topic already has an ID.
            int fileLine = 0;
            int topicLevel = -1;
            long topicId = -1;

            Console.WriteLine("Parsing file " + fileName);

            string line;
            using System.IO.StreamReader file = new System.IO.StreamReader(fileName);

            while ((line = file.ReadLine()) != null)
            {
                fileLine++;

                // Lines without "@@" are skipped; any line that has it must carry one of the known
                // tags or the run ends.
                if (!line.Contains("@@")) continue;

                string topic = "";
                string topicDescription = "";
                string id = "";

                // Tags are tried in the order L1, L2, description, ID; a line holding more than
                // one is handled only by the first that matches in that order.
                if (GetTaggedLine(line, level1TestTag, ref topic) == PASSFAIL.PASS)
                {
                    _data.AddLevel1Topic(topic, fileLine, fileName);

                    topicLevel = 1;
                    // A new topic may take its own ID, so the repeat-ID guard resets.
                    topicId = -1;
                }
                else
                    if (GetTaggedLine(line, level2TestTag, ref topic) == PASSFAIL.PASS)
                    {
                        if (topicLevel < 1)
                        {
                            // The orphan subtopic is dropped and topicLevel stays below 1, so its
                            // following descriptions and ID also draw warnings.
                            Console.WriteLine("WARNING: topic level 2 found prior to topic level 1, File {0}, Line {1}, {2}", fileName, fileLine, line);
                        }
                        else
                        {
                            _data.AddLevel2Topic(topic, fileLine, fileName);

                            topicLevel = 2;
                        }

                        topicId = -1;
                    }
                    else
                        if (GetTaggedLine(line, descriptionTag, ref topicDescription) == PASSFAIL.PASS)
                        {
                            if (topicLevel == 1)
                                _data.AddLevel1Description(topicDescription);
                            else
                                if (topicLevel == 2)
                                    _data.AddLevel2Description(topicDescription);
                                else
                                {
                                    Console.WriteLine("WARNING: Topic description found prior to valid topic, File {0}, Line {1}, {2}", fileName, fileLine, line);
                                }
                        }
                        else
                            if (GetTaggedLine(line, idTag, ref id) == PASSFAIL.PASS)
                            {
                                // A second ID tag for the same topic is reported and ignored; the
                                // first ID stays.
                                if (topicId != -1)
                                {
                                    Console.WriteLine("WARNING: Muliple ID's found for this topic, File {0}, Line {1}, {2}", fileName, fileLine, line);
                                }
                                else
                                {
                                    // The ID is hex without a prefix: "@@I 1F" trims to "1F" and
                                    // becomes 31. Text that is not hex, or that does not fit in 32
                                    // bits, ends up in the catch below.
                                    id = id.Trim();
                                    try
                                    { 
                                       topicId = Convert.ToUInt32(id, 16);
                                 
                                       // Checked before the ID is stored, so the current topic's
                                       // own ID is not yet in the tree and only earlier topics,
                                       // from any file, can clash. A duplicate is still stored
                                       // after the warning.
                                       if (_data.IsDuplicateTopicId(topicId))
                                       {
                                           Console.WriteLine("WARNING: Duplicate Topic ID's found, File {0}, Line {1}, {2}", fileName, fileLine, line);
                                       }
                                    }
                                    catch
                                    {
                                       Console.WriteLine("Invalid ID, File {0}, Line {1}, {2}", fileName, fileLine, line);
                                    }

                                    // After a parse failure topicId is still -1, so the topic is
                                    // stored with no ID and a later ID tag for it is still
                                    // accepted.
                                    if (topicLevel == 1)
                                       _data.AddLevel1Id(topicId);
                                    else
                                       if (topicLevel == 2)
                                          _data.AddLevel2Id(topicId);
                                       else
                                       {
                                          Console.WriteLine("WARNING: Topic ID found prior to valid topic, File {0}, Line {1}, {2}", fileName, fileLine, line);
                                       }
                                }
                            }
                            else
                            {
                                Console.WriteLine("Unrecognized tag, File {0}, Line {1}, {2}", fileName, fileLine, line);

                                // Exiting here ends the whole program, so no report is written for
                                // any file.
                                Environment.Exit(-1);
                            }
            }
        }
        //=============================================================//
        //=============================================================//
        static PASSFAIL GetTaggedLine(string inputLine, string tag, ref string rtn)
        {
            int index = inputLine.IndexOf(tag);
            // On FAIL, rtn is left untouched.
            if (index < 0) return PASSFAIL.FAIL;

            index += tag.Length;

            // Returns everything after the first occurrence of the tag, leading space included:
            // "// @@L1 Startup" gives " Startup". The tag may sit anywhere on the line, such as
            // after a comment marker.
            rtn = inputLine.Substring(index, inputLine.Length - index);

            return PASSFAIL.PASS;
        }
    }
}
