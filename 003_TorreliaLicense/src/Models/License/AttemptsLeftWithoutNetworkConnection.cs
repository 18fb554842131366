/*
 * Carries the maximum and remaining offline attempts plus an interval split into hours, minutes
 * and seconds. The five-argument constructor assigns these in parameter order.
 */
namespace Torrelia.License.Models.License
{
    public class AttemptsLeftWithoutNetworkConnection
    {
        public int MaxAttempts { get; set; }
        public int LeftAttempts { get; set; }
        public int Hours { get; set; }
        public int Minutes { get; set; }
        public int Seconds { get; set; }

        public AttemptsLeftWithoutNetworkConnection()
        {
        }


        public AttemptsLeftWithoutNetworkConnection(int maxAttempts, int leftAttempts, int hours, int minutes,
            int seconds)
        {
            MaxAttempts = maxAttempts;
            LeftAttempts = leftAttempts;
            Hours = hours;
            Minutes = minutes;
            Seconds = seconds;
        }
    }
}
