using _Microsoft.Android.Resource.Designer;

namespace SELVEREN.Common.Android
{
    // This class was auto-generated from the _Microsoft.Android.Resource.Designer partial class.
    public class Resource : _Microsoft.Android.Resource.Designer.Resource
    {
    }

}
