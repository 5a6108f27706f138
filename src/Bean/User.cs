/*
 * A serializable user record with a name and a cover string, which ToString prints as labelled
 * pairs.
 */
using System;
namespace Bean {

     [Serializable]
    public class User {


        public String name
        {
            get;
            set;
        }
        public String cover
        {
            get;
            set;
        }

        public override string ToString()
        {
            return "name=" + name + "  cover=" + cover;
        }
    }
}
