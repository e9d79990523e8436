/*
 * Parameterless callback type, passed to EventManager.ScheduleEvent for delayed actions.
 */
namespace Solroto.Base
{
    public delegate void TimerCallback();
}
