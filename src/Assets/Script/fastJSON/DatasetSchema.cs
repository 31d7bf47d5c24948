/*
 * A plain holder for a dataset's Name and its Info string list.
 */
using System.Collections.Generic;

namespace fastJSON
{
	public sealed class DatasetSchema
    {
        public List<string> Info;
        public string Name;
    }
}
