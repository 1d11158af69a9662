/*
 * Delegates that build an object from a params argument array.
 */
namespace UniversalQuery.Framework
{
    public delegate object ObjectActivator(params object[] args);

    public delegate T ObjectActivator<out T>(params object[] args);
}
