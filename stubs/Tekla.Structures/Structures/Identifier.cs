// Stand-in for the Tekla Structures Open API (Tekla Structures is not rebuilt): object identifiers.
namespace Tekla.Structures
{
    /// <summary>The id of a model or drawing object; identifiers with the same ID are equal.</summary>
    public class Identifier
    {
        public int ID { get; internal set; }

        internal Identifier(int id)
        {
            ID = id;
        }

        public override bool Equals(object obj)
        {
            return obj is Identifier other && other.ID == ID;
        }

        public override int GetHashCode()
        {
            return ID;
        }

        public override string ToString()
        {
            return ID.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
