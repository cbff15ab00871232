// Stand-in for the Intelledox Infiniti extension SDK: a question's attribute values, kept by Guid.
using System;
using System.Collections.Generic;

namespace Intelledox.QAWizard
{
    public class CustomQuestionProperties
    {
        private readonly Dictionary<Guid, string> _attributes = new Dictionary<Guid, string>();

        public void UpdateAttribute(Guid id, string value)
        {
            _attributes[id] = value;
        }

        public string GetAttributeString(Guid id)
        {
            string value;
            return _attributes.TryGetValue(id, out value) ? value : null;
        }
    }
}
