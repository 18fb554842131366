/*
 * Contract for appending one state line to a state file.
 */
namespace Logger
{
    public interface IStateFileWriter
    {
        void WriteState(string msgLine);  
    }
}
