/*
 * Immutable wrapper for a constant: the constructor stores the value once and Value returns it
 * unchanged.
 */
namespace Welvitor.PdfCommon.Net.Constants
{
    public class NativeConstant<T>
    {
        private readonly T _value;

        public NativeConstant(T constantValue)
        {
            _value = constantValue;
        }

        public T Value
        {
            get { return _value; }
        }
    }
}
