using System;
using System.Windows.Forms;
using RWey.Utilities.Extensions;

namespace FenviVio
{
    /// <summary>
    /// Form for displaying network configuration information
    /// </summary>
    public partial class NetworkInfoForm : Form
    {
        // Network information properties
        private string assignedIP = "N/A";
        /// <summary>
        /// Fields still showing "N/A" were never set by the caller. An unset Dante address is
        /// "N/A", not the all-FF value, so that section stays shown.
        /// </summary>
        private string assignedSubnetMask = "N/A";
        private string assignedGateway = "N/A";
        private string macAddress = "N/A";
        private string danteAssignedIP = "N/A";
        private string danteAssignedSubnetMask = "N/A";
        private string danteAssignedGateway = "N/A";
        private string danteMacAddress = "N/A";
        private string danteName = "";
        private string danteDefaultName = "";
        
        /// <summary>
        /// Constructor initializes the form components
        /// </summary>
        public NetworkInfoForm()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Form load event handler - initializes the form with network information
        /// </summary>
        private void NetworkInfoForm_Load(object sender, EventArgs e)
        {
            // Display EtherNet/IP network information
            textBoxIPAddress.Text = AssignedIP;
            textBoxSubnetMask.Text = AssignedSubnetMask;
            textBoxGateway.Text = AssignedGateway;
            textBoxMacAddress.Text = MacAddress;
            
            // Hide Dante section if no Dante mode (MAC = FF:FF:FF:FF:FF:FF)
            if (danteMacAddress == "FF:FF:FF:FF:FF:FF")
            {
                // The all-FF hardware address means the device has no audio-network interface. The
                // match is exact and case-sensitive, so lowercase or dash-separated forms keep the
                // section visible.
                groupBoxDanteInterface.Visible = false;
                return;
            }
            
            groupBoxDanteInterface.Visible = true;
            textBoxDanteIPAddress.Text = DanteAssignedIP;
            textBoxDanteSubnetMask.Text = DanteAssignedSubnetMask;
            textBoxDanteGateway.Text = DanteAssignedGateway;
            textBoxDanteMacAddress.Text = DanteMacAddress;
            textBoxDanteName.Text = DanteName;
            textBoxDanteDefaultName.Text = DanteDefaultName;
        }
    }
}
