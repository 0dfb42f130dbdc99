/*
 * A note, given as an id and its explanation text.
 */
namespace ZalsaRen.PM.DJango.Contracts
{
    public class Notes
    {
        public string NoteId { get; set; }

        public string NoteExplanation { get; set; }
    }
}
