// Stand-in for the Part.GameManagement and Part.Unity3DAdapter libraries: BackendController only imports their namespaces.
namespace Part.GameManagement
{
	internal class NamespacePlaceholder
	{
	}
}

namespace Part.Unity3DAdapter
{
	internal class NamespacePlaceholder
	{
	}
}
