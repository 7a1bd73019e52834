/*
 * Serializable tree for a continent listing: Continents holds an array of Continent, and each
 * Continent nests its own array of Country records. Each Country has a numeric id, a code, an
 * airport count and a flag path string.
 */
using APIJSON.GLOBAL;

namespace APIJSON.COUNTRY
{
    [System.Serializable]
    public class Continents : BaseMessage
    {
        public Continent[] list;
    }

    [System.Serializable]
    public class Continent
    {
        public int id;
        public string name;
        public string slug;
        public string code;
        public Country[] countries;
    }

    [System.Serializable]
    public class Country
    {
        public int id;
        public string name;
        public string code;
        public int airportsCount;
        public string flagPath;
    }
}
