using System;
using System.Collections;
using System.Globalization;
using System.Xml;

namespace RalnoVia.ViewScape.Widgets
{
	/// <summary>
	/// An array list that contains SSCutListRegion items.  The methods in this interface help to
	/// manipulate and read the items within
	/// </summary>
	public class SSCutList : ArrayList
	{

        public static string CUTLIST_FILE_EXTENSION =".chapters.xml";
        public static string CUTLIST_REGION_TAG = "Region";
        public static string CUTLIST_REGION_START_TAG = "start";
        public static string CUTLIST_REGION_END_TAG = "end";

        public static ulong PREV_CHAPTER_TOL = 5000000;
        public static ulong NEXT_CHAPTER_TOL = 10000000;
        public static ulong CHAPTER_SEEK_PAD = 50000000;

        /// <summary>
        /// Plain and simple array list constructor
        /// </summary>
        public SSCutList()
		{
		}

        /// <summary>
        /// Simple add method that verifies that only SSCutListRegions are added/
        /// </summary>
        /// <param name="region">The region to add</param>
        public void AddRegion(SSCutListRegion region)
        {
            if( region == null )
                throw new NullReferenceException( "Cannot add a null SSCutListRegion" );

            base.Add(region);
        }

        /// <summary>
        /// Add a new cutlist region from passed in values
        /// </summary>
        /// <param name="start">Start of the cutlist region</param>
        /// <param name="stop">End of the cutlist region</param>
        public void AddRegion(ulong start, ulong stop)
        {
            SSCutListRegion region = new SSCutListRegion(start, stop);
            base.Add(region);
        }

        /// <summary>
        /// Provide indexed access to subsequent type-safe regions
        /// </summary>
        /// <param name="index">An index from 0 to Count - 1</param>
        /// <returns>The 0-based region or null if that region is not legitimate</returns>
        public SSCutListRegion GetRegion( int index )
        {
            if (Count < 1) throw new IndexOutOfRangeException("SSCutList is empty.");
            if (index < 0 || index >= Count) throw new IndexOutOfRangeException("Index of " + index + " does not fall between 0 and " + (Count-1));

            object type = this[index];
            SSCutListRegion region = type as SSCutListRegion;
            return region;
        }


        /// <summary>
        /// Load up a SSCutList from file
        /// </summary>
        /// <param name="filename">The file to load from</param>
        public void LoadCutListFromFile( string filename )
        {
            Clear();

            if( filename == null )
            {
                return;
            }

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;

                doc.Load(filename);

                XmlNodeList regions = doc.DocumentElement.SelectNodes(CUTLIST_REGION_TAG);

                foreach (XmlNode thisnode in regions)
                {

                    // Get the text for the start and stop nodes
                    XmlNode startNode = thisnode.SelectSingleNode(CUTLIST_REGION_START_TAG);
                    XmlNode stopNode = thisnode.SelectSingleNode(CUTLIST_REGION_END_TAG);

                    if( startNode == null || stopNode == null )
                    {
                        Logging.WriteLog("Warning: " + filename + " contained a region with no start or end node" );
                        continue;
                    }

                    string start = startNode.InnerText;
                    string stop = stopNode.InnerText;

                    if( start == null || stop == null )
                    {
                        Logging.WriteLog("Warning: " + filename + " contained a region with no start or end text");
                        continue;
                    }

                    try
                    {
                        ulong startVal = ulong.Parse(start, NumberFormatInfo.InvariantInfo);
                        ulong stopVal = ulong.Parse(stop, NumberFormatInfo.InvariantInfo);

                        if( startVal >= stopVal )
                        {
                            Logging.WriteLog("Warning: " + filename + " contained an invalid region pair.  Discarding start=" + startVal + " end=" + stopVal);
                            continue;
                        }

                        SSCutListRegion newRegion = new SSCutListRegion(startVal, stopVal);

                        Add(newRegion);
                    }
                    catch (Exception ex)
                    {
                        RalnoVia.Util.Helpers.AppException.PrintException(ex);
                        continue;
                    }
                }

            }
            catch {}

            return;

        }


        /// <summary>
        /// Find the nearest chapter ahead of the position given given
        /// </summary>
        /// <param name="position">The position to search against, measured in hundereds of nanoseconds</param>
        public ulong FindNextChapter( ulong position )
        {
            ulong nextChapter = position;

            foreach( SSCutListRegion region in this )
            {
                if ( region.Start > NEXT_CHAPTER_TOL && region.Start - NEXT_CHAPTER_TOL > position)
                {
                    nextChapter = region.Start - NEXT_CHAPTER_TOL;
                    break;
                }
                 else if( region.Stop > position )
                {
                    nextChapter = region.Stop;
                    break;
                }
            }

            return nextChapter;
        }

        /// <summary>
        /// Find the nearest chapter behind of the position given given
        /// </summary>
        /// <param name="position">The position to search against, measured in hundereds of nanoseconds</param>
        public ulong FindPrevChapter( ulong position )
        {
            ulong prevChapter = position;

            // If close to the beginning, just rewind to beginning!
            if( position <= PREV_CHAPTER_TOL ) return 0;

            foreach( SSCutListRegion region in this )
            {        
                if( region.Start < position - PREV_CHAPTER_TOL ) prevChapter = region.Start;
                if( region.Stop < position - PREV_CHAPTER_TOL ) prevChapter = region.Stop;
            }

            if( prevChapter == position ) prevChapter = 0;

            if( prevChapter > CHAPTER_SEEK_PAD )
                prevChapter -= CHAPTER_SEEK_PAD;
            else
                prevChapter = 0;

            return prevChapter;

        }
    }
}
