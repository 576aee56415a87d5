using System;
using System.Reflection;
using System.Windows.Forms;
using JalriTix.Localizator;
using JalriTix.Mathematics.Units;
using JalriTix.Cad.Mep.Manufacturer.Export;

namespace JalriTix.Cad.privaRo.Mapper
{
    /// <summary>
    /// Shows the user's privaRo mapping table, one CAD part a row; Save writes it back to the
    /// file the export reads.
    /// </summary>
    public partial class Mapper_DLG : Form
    {
        private ManufacturerMappingManager m_MappingManager;

        public Mapper_DLG() : this(null)
        {
        }

        /// <param name="language">Language code of the texts, as the add-in passes it</param>
        public Mapper_DLG(string language)
        {
            if (!String.IsNullOrEmpty(language))
            {
                TranslationProvider.SetLanguage(language);
                new TranslationProvider().InitializeTranslation(Assembly.GetExecutingAssembly().Location);
            }
            InitializeComponent();
            this.Text = TranslationProvider.GetTranslation("privaRo part mapping");
            this.buttonSave.Text = TranslationProvider.GetTranslation("Save");
            this.buttonClose.Text = TranslationProvider.GetTranslation("Close");

            // The unit plays no part in editing; the table is the same in every unit.
            m_MappingManager = new ManufacturerMappingManager(Unit.Millimeters, MappingType.User, null, language);
            this.labelFile.Text = m_MappingManager.FileName;
            this.dataGridViewMapping.DataSource = m_MappingManager.MappingCollection;
        }

        private void ButtonSave_Click(object sender, EventArgs e)
        {
            this.dataGridViewMapping.EndEdit();
            m_MappingManager.Save();
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
