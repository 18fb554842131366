/*
 * Pairs any value with a description, both typed as object.
 */
namespace Common.Models
{
    public class ValueDescription
    {
        public object Value { get; set; }

        public object Description { get; set; }
    }
}
