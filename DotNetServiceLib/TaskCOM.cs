/*
 * An internal type holding no state, with only an empty constructor.
 */
namespace DotNetServiceLib
{
    internal class TaskCOM
    {
        public TaskCOM()
        {
        }
    }
}
