/*
 * Declares a pair of int timer period limits and a one-shot or periodic timer mode, where OneShot
 * is 0 and the default.
 */
namespace brameRen.Common.Multimedia
{
    public struct TimerCaps {
        public int periodMin;
        public int periodMax;
    }
 
    public enum TimerMode {OneShot, Periodic};
}
