/*
 * Collects topics parsed from tagged test files into a two-level tree and writes it out as an HTML
 * test report. Each Add call acts on the most recently added level-1 topic, or on the last level-2
 * topic beneath it, so callers must add a topic before attaching descriptions or IDs to it. IDs
 * start at -1, meaning none, and IsDuplicateTopicId searches both levels of the whole tree.
 * CreateHtmlReport runs after all input has been added and walks the tree in insertion order.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace TestReportGenerator
{
    public class Data
    {
        /// <summary>
        /// Level-1 topics in the order they were added; the report keeps this order.
        /// </summary>
        public List<Level1Topic> _level1TopicList = new List<Level1Topic>();
        //........................................................//
        public void AddLevel1Topic(string topic, int fileLine, string fileName)
        {
            _level1TopicList.Add(new Level1Topic(topic, fileLine, fileName));
        }
        //........................................................//
        public void AddLevel2Topic(string topic, int fileLine, string fileName)
        {
            // The new level-2 topic nests under the last level-1 topic, so at least one level-1
            // topic must exist or the list indexer throws ArgumentOutOfRangeException.
            Level1Topic l1t = _level1TopicList[(_level1TopicList.Count - 1)];

            l1t._level2TopicList.Add(new Level2Topic(topic, fileLine, fileName));
        }
        //........................................................//
        public void AddLevel1Description(string d)
        {
            Level1Topic l1t = _level1TopicList[(_level1TopicList.Count - 1)];

            // Descriptions accumulate, one entry per tagged line, and are written out in that
            // order.
            l1t._description.Add(d);
        }
        //........................................................//
        public void AddLevel2Description(string d)
        {
            Level1Topic l1t = _level1TopicList[(_level1TopicList.Count - 1)];

            int count = l1t._level2TopicList.Count;
            // Needs a level-2 topic under the current level-1 topic; with an empty list, count-1
            // is -1 and the indexer throws.
            Level2Topic l2t = l1t._level2TopicList[(count-1)];

            l2t._description.Add(d);
        }
        //........................................................//
        public void AddLevel1Id(long id)
        {
            Level1Topic l1t = _level1TopicList[(_level1TopicList.Count - 1)];

            // Overwrites any earlier ID without checking; repeat and duplicate checks are left to
            // the caller.
            l1t._id = id;
        }
        //........................................................//
        public void AddLevel2Id(long id)
        {
            Level1Topic l1t = _level1TopicList[(_level1TopicList.Count - 1)];

            int count = l1t._level2TopicList.Count;
            Level2Topic l2t = l1t._level2TopicList[(count - 1)];

            l2t._id = id;
        }
        //........................................................//
        public bool IsDuplicateTopicId(long topicId)
        {
            // Linear scan of every topic at both levels, so each call costs time proportional to
            // the number of topics. Passing -1 matches any topic that has no ID yet.
            foreach (Level1Topic l1t in _level1TopicList)
            {
                if (l1t._id == topicId) return true;

                foreach (Level2Topic l2t in l1t._level2TopicList)
                {
                    if (l2t._id == topicId) return true;
                }
            }

            return false;
        }
        //........................................................//
        public void CreateHtmlReport(string dstFileName)
        {
            StreamWriter dst;

            try
            { 
               // If the file cannot be created the error is printed and no report is written at
               // all.
               dst = new StreamWriter(dstFileName);
            }
            catch (Exception e)
            {
               Console.WriteLine("The process failed: {0}", e.ToString());
                return;
            }

            dst.WriteLine("<HTML>");
            dst.WriteLine("<HEAD>");
            dst.WriteLine("\t<TITLE>Test Report</TITLE>");
            dst.WriteLine("\t<meta http-equiv=\"Content-Type\" content=\"text/html; charset=\">");
            dst.WriteLine("</HEAD>");
            dst.WriteLine("");
            dst.WriteLine("<BODY BGCOLOR=\"#FFFFFF\">");
            dst.WriteLine("\t<h1>Test Report</h1>\n");

            foreach (Level1Topic l1t in _level1TopicList)
            {
                string id;
                // IDs print as uppercase hex, so 31 becomes "ID 0x1F, "; -1 prints nothing and the
                // line starts at "Line".
                id = (l1t._id == -1) ? "" : String.Format("ID 0x{0:X}, ", l1t._id);

                dst.WriteLine("");
                dst.WriteLine("\t<blockquote>");
                dst.WriteLine("\t<p><b>{0}</b><br>", l1t._topic);
                dst.WriteLine("\t<small>{0}Line {1}, {2}</small><br>", id, l1t._fileLine, l1t._fileName);
                // Description text is written as is, so any HTML in it reaches the page unchanged.
                foreach (string s in l1t._description)
                    dst.WriteLine(s);
                dst.WriteLine("</p>");

                // Level-2 topics are blockquotes nested inside their level-1 blockquote, which
                // gives the indent.
                foreach (Level2Topic l2t in l1t._level2TopicList)
                {
                    id = (l2t._id == -1) ? "" : String.Format("ID 0x{0:X}, ", l2t._id);

                    dst.WriteLine("\t\t<blockquote>");
                    dst.WriteLine("\t\t<p><b>{0}</b><br>", l2t._topic);
                    dst.WriteLine("\t\t<small>{0}Line {1}, {2}</small><br>", id, l2t._fileLine, l2t._fileName);
                    foreach (string s in l2t._description)
                        dst.WriteLine(s);
                    dst.WriteLine("\t\t</p>");
                    dst.WriteLine("\t\t</blockquote>");
                }


                dst.WriteLine("\t</blockquote>");
            }



            dst.WriteLine("</BODY>");
            dst.WriteLine("</HTML>");
            // Close flushes the buffered output to the file.
            dst.Close();
        }
        //=============================================================================//
        //=============================================================================//
        //=============================================================================//
        public class Level1Topic
        {
            public string _topic;
            public int _fileLine;
            public string _fileName;
            /// <summary>
            /// -1 marks a topic with no ID; IDs set by the parser come from a 32-bit unsigned value
            /// and so never equal it.
            /// </summary>
            public long _id = -1;
            public List<string> _description = new List<string>();
            public List<Level2Topic> _level2TopicList = new List<Level2Topic>();

            public Level1Topic(string topic, int fileLine, string fileName)
            {
                _topic = topic;
                _fileLine = fileLine;
                _fileName = fileName;
            }
        }
        //=============================================================================//
        //=============================================================================//
        //=============================================================================//
        public class Level2Topic
        {
            public string _topic;
            public int _fileLine;
            public string _fileName;
            /// <summary>
            /// Same -1 convention as Level1Topic.
            /// </summary>
            public long _id = -1;
            public List<string> _description = new List<string>();

            public Level2Topic(string topic, int fileLine, string fileName)
            {
                _topic = topic;
                _fileLine = fileLine;
                _fileName = fileName;
            }
        }
    }
}
