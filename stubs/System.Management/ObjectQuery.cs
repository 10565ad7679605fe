// Stand-in for WMI (System.Management) under Mono, whose own assembly throws NotImplementedException.
// ObjectQuery: a WQL query text; WqlQuery.cs reads it.
namespace System.Management
{
    public class ObjectQuery
    {
        private readonly string queryString;

        public ObjectQuery(string query)
        {
            queryString = query ?? string.Empty;
        }

        internal string Text
        {
            get { return queryString; }
        }
    }
}
