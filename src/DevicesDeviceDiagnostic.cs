namespace Torritix.Services.Ph.Ome.DeviceFiltering
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Xml.Serialization;

    [GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true)]
    public class DevicesDeviceDiagnostic
    {
        private string typeField;

        private string argumentsField;

        private string optionalArgsField;

        private string optionalProxyAddressArgsField;

        private string optionalProxyCredentailsArgsField;

        private string deviceTypeField;

        [XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        [XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Arguments
        {
            get
            {
                return this.argumentsField;
            }
            set
            {
                this.argumentsField = value;
            }
        }

        [XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string OptionalArgs
        {
            get
            {
                return this.optionalArgsField;
            }
            set
            {
                this.optionalArgsField = value;
            }
        }

        [XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string OptionalProxyAddressArgs
        {
            get
            {
                return this.optionalProxyAddressArgsField;
            }
            set
            {
                this.optionalProxyAddressArgsField = value;
            }
        }

        [XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string OptionalProxyCredentailsArgs
        {
            get
            {
                return this.optionalProxyCredentailsArgsField;
            }
            set
            {
                this.optionalProxyCredentailsArgsField = value;
            }
        }

        [XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string DeviceType
        {
            get
            {
                return this.deviceTypeField;
            }
            set
            {
                this.deviceTypeField = value;
            }
        }
    }
}
