// Stand-in for the maker's foundations library (JaldeMex.CustomerSoftware.IdqsFoundations.Internationalization):
// a value that is the same in every culture. Called members only.
namespace JaldeMex.CustomerSoftware.IdqsFoundations.Internationalization
{
    /// <summary>A culture-neutral value.</summary>
    public class NeutralObject<T>
    {
        /// <summary>Creates the object holding <paramref name="value"/>.</summary>
        public NeutralObject(T value)
        {
            Value = value;
        }

        /// <summary>The value, in every culture.</summary>
        public T Value { get; private set; }
    }
}
