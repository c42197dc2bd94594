/*
 * A section for grouping bills, built from id, priority and text only.
 */
namespace BackendLibrary.Backend.ModelFolder.Billing
{
    public class BillCategory : AbstractSection
    {
	    public BillCategory(int id, int priority, string text) : 
			base (id, priority, text, null, 0, null)
        {
        }
    }
}
