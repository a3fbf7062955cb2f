/*
 * Holds an album's display name and its ID at the online service, as filled from Facebook albums
 * and Flickr photosets.
 */
namespace batcher
{
    using System.Windows;

    public class OnlineAlbum
    {
        public OnlineAlbum(string nm, string id)
        {
            Name = nm;
            ID = id;
        }

        public string Name {get;set;}
        public string ID {get;set;}
    }
}
