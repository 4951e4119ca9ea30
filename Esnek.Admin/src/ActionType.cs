/*
 * Wraps a single string value that SubSonic maps as the record's primary key.
 */
namespace Esnek.Admin
{
    public class ActionType
    {
        [SubSonic.SqlGeneration.Schema.SubSonicPrimaryKeyAttribute()]
        public string Value { get; set; }
        public ActionType() { }
        public ActionType(string value)
        {
            Value = value;
        }
    }
}
