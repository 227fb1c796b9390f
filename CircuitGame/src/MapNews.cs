/*
 * Supplies the scrolling news text for the map screen from one shared instance. The constructor
 * fills two lists of NewsQueue objects: six generic stories and five indexed stories, each of one
 * or two lines. setNewsFeed chooses which story getNewsFeed returns, with -1 meaning a random
 * generic story. getNewsFeed joins the chosen story's lines into one string, each line followed by
 * an ellipsis and a run of spaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using CircuitGame.HelperRoutines;


namespace CircuitGame
{
    /// <summary>
    /// Ordered group of headline lines shown together as one story; AddNews appends to the end, and
    /// textLines is public so callers read the lines directly.
    /// </summary>
    public class NewsQueue
    {
        public List<string> textLines = new List<string>();
        public NewsQueue()
        {
        }
        public void AddNews(string news)
        {
            textLines.Add(news);
        }
        
        
    }
    public class MapNews
    {
        /// <summary>
        /// Shared by every MapNews and declared before instance, so static initialization creates
        /// it first; it picks the generic story when the feed index is -1.
        /// </summary>
        private static Random rand = new Random();
        /// <summary>
        /// Starts at 0, so until setNewsFeed is called the feed shows the first story in
        /// newsQueues.
        /// </summary>
        private int newsIndex = 0;
        /// <summary>
        /// Stories chosen by index through setNewsFeed; a story's position in this list is the
        /// index callers pass.
        /// </summary>
        public List<NewsQueue> newsQueues = new List<NewsQueue>();
        /// <summary>
        /// Stories used only when the feed index is -1, with one picked at random on each
        /// getNewsFeed call.
        /// </summary>
        public List<NewsQueue> newsQueuesGeneric = new List<NewsQueue>();
        public MapNews()
        {
            
            NewsQueue newsQueue = new NewsQueue();
            newsQueue.AddNews("MegaCorp wins Megaopolis 'company of the year' award");
            newsQueue.AddNews("MegaCorp: 'delightfully unexpected'");
            this.newsQueuesGeneric.Add(newsQueue);

            newsQueue = new NewsQueue();
            newsQueue.AddNews("MegaPhone outages reveal people aren't as smart without smart phones");
            this.newsQueuesGeneric.Add(newsQueue);

            newsQueue = new NewsQueue();
            newsQueue.AddNews("MegaPhone woes cause people to talk 'face to face'");
            this.newsQueuesGeneric.Add(newsQueue);

            newsQueue = new NewsQueue();
            newsQueue.AddNews("MegaPhone slogan should be 'no one can hear you'");
            this.newsQueuesGeneric.Add(newsQueue);

            newsQueue = new NewsQueue();
            newsQueue.AddNews("MegaPhone's: good for paper weights");
            this.newsQueuesGeneric.Add(newsQueue);

            newsQueue = new NewsQueue();
            newsQueue.AddNews("You want to buy this game");
            this.newsQueuesGeneric.Add(newsQueue);



            newsQueue = new NewsQueue();
            newsQueue.AddNews("OtherCorp set to open new facilities in Megaopolis");
            newsQueue.AddNews("MegaCorp: 'excited about healthy competition'");
            this.newsQueues.Add(newsQueue);

            newsQueue = new NewsQueue();
            newsQueue.AddNews("OtherCorp opening delayed due to 'glitches'");
            this.newsQueues.Add(newsQueue);

            newsQueue = new NewsQueue();
            newsQueue.AddNews("OtherCorp closes doors in Megaopolis");
            newsQueue.AddNews("MegaCorp: 'saddened' by OtherCorp failure");
            this.newsQueues.Add(newsQueue);
            
            newsQueue = new NewsQueue();
            newsQueue.AddNews("MegaPhone customers complain about download speeds");
            newsQueue.AddNews("Porn sites hit hardest");
            this.newsQueues.Add(newsQueue);

            newsQueue = new NewsQueue();
            newsQueue.AddNews("MegaPhone customers complain about GPS failures");
            newsQueue.AddNews("Local woman 'can't find house'");
            this.newsQueues.Add(newsQueue);

        }
        /// <summary>
        /// Built once during static initialization; GetInstance always returns this same object, so
        /// a feed index set by one caller is seen by all callers.
        /// </summary>
        private static MapNews instance = new MapNews();

        public static MapNews GetInstance() { return instance; }
        public void setNewsFeed(int newsIndex) { this.newsIndex = newsIndex; }
        public string getNewsFeed()
        {
            string newsFeed = "";
            
            // -1 picks a random generic story on each call, so two calls in a row may return
            // different text; any other value must be a valid index into newsQueues, or the list
            // indexer throws.
            if (this.newsIndex == -1)
            {
                // Random.Next excludes its upper bound, so this yields an index from 0 up to Count
                // - 1.
                List<string> newsFeedList = this.newsQueuesGeneric[MapNews.rand.Next(0, this.newsQueuesGeneric.Count)].textLines;
                foreach (string newsText in newsFeedList)
                {
                    // A two-line story becomes "line1...         line2...         ", with the
                    // separator after the last line as well.
                    newsFeed += newsText + "...         ";
                }
            }
            else
            {
                List<string> newsFeedList = this.newsQueues[this.newsIndex ].textLines;
                foreach (string newsText in newsFeedList)
                {
                    newsFeed += newsText + "...         ";
                }
            }
            return newsFeed;
        }
    }
}
