/*
 * The playback states: none, playing, paused, stopped and ended.
 */
namespace TeachBoardEditor.ViewModel
{
    public enum PlayState
    {
        None,
        Playing,
        Pause,
        Stop,
        End
    }
}
