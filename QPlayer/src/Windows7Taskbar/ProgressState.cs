/*
 * Public progress states; each value equals its TBPFLAG counterpart, so casting between them keeps
 * the meaning.
 */
namespace Evmevio.Windows7
{
    public enum ProgressState
    {
        NoProgress = 0,
        Indeterminate = 1,
        Normal = 2,
        Error = 4,
        Paused = 8
    }
}
