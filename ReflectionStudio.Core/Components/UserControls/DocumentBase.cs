using System.Collections.Generic;
using System.Windows.Controls;

namespace ReflectionStudio.Components.UserControls
{
    /// <summary>
    /// A document that the host program loads: it shows the document under Title and hands it its
    /// parameters through SetUp.
    /// </summary>
    public class DocumentBase : UserControl
    {
        public string Title { get; set; }

        /// <summary>
        /// Takes the host's parameters. A document overrides it to read the ones it needs.
        /// </summary>
        public virtual void SetUp(Dictionary<string, object> dicParamater)
        {
        }
    }
}
