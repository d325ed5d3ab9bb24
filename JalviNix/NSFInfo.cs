/*
 * Plain data holder pairing a File string with a Title string.
 */
namespace JalviNix
{
    class NSFInfo
    {
        public string File { get; set; }
        public string Title { get; set; }
    }
}
