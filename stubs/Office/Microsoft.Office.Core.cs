// Stand-in for the Office shared library (Microsoft.Office.Core): the add-in names the namespace only.
namespace Microsoft.Office.Core
{
}
