/*
 * Late-bound helpers that read a public property or call a public method by name on an object's
 * runtime type, logging any exception through Tracer and returning null instead of throwing.
 */
using Welvitor.OfficeAddin.Net.Common.LogUtils;
using System;
using System.Linq;
using System.Reflection;

namespace Welvitor.OfficeAddin.Net.Utils
{
    public static class ObjectReflection
    {
        public static object GetPropertyValue( object Object, string PropertyName )
        {
            object oProperyValue = null;

            try
            {
                Type oType = Object.GetType();
                PropertyInfo oPropertyInfo = oType.GetProperty( PropertyName );

                // A missing property also gives null, so callers cannot tell it apart from a
                // property whose value is null.
                if ( null != oPropertyInfo )
                {
                    oProperyValue = oPropertyInfo.GetValue( Object, null );
                }
            }
            catch ( Exception exception )
            {
                Tracer.Instance.TraceWL3( "Exception: ObjectReflection.GetPropertyValue({0}, {1}): {2}", Object.ToString(), PropertyName, exception.Message );
                oProperyValue = null;
            }
            return oProperyValue;
        }

        public static object InvokeMethod( object Object, string MethodName, object[] ParametersArray, Type[] TypeParametersArray )
        {
            object returnObject = null;

            try
            { 
                Type oType = Object.GetType();
                // GetMethod picks the public overload whose parameter types match
                // TypeParametersArray exactly, so that array must list the types of
                // ParametersArray in order; if nothing matches, the method returns null.
                MethodInfo oMethodInfo = oType.GetMethod( MethodName, TypeParametersArray );

                if ( null != oMethodInfo )
                {
                    // Exceptions thrown by the called method arrive wrapped in
                    // TargetInvocationException, so the logged message is the wrapper's; void
                    // methods also return null.
                    returnObject = oMethodInfo.Invoke( Object, ParametersArray );
                }
            }
            catch ( Exception exception)
            {
                // The arguments are logged joined by commas with null spelled out, e.g. {5, null}
                // gives "5,null".
                string sParameterList = String.Join( ",", Array.ConvertAll( ParametersArray ?? new object[0], x => x != null ? x.ToString() : "null" ) );
                
                Tracer.Instance.TraceWL3( "Exception: ObjectReflection.InvokeMethod({0}, {1}, {2}", Object.ToString(), MethodName, sParameterList + "): " + exception.Message );
                returnObject = null;
            }

            return returnObject;
        }
    }
}
