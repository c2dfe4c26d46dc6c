namespace P2ADataLinq
{
    // What the PTT and the speech queue ask of the traffic chatter.
    public partial class ChatterMgr
    {
        /// <summary>The pilot keys the mike: the chatter pauses.</summary>
        internal void AtcTineClicks() => PauseChatter();

        /// <summary>The pilot releases the mike: the chatter goes on after a moment.</summary>
        internal void AtcTineClicksRelease() => StartChatterAfterPause();

        /// <summary>Moves on to the next chatter file.</summary>
        internal void ChatterNextTrack() => IncrementVoiceFileIndex();
    }
}
