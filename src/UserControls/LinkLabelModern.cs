using System;
using System.Windows.Forms;
using System.Drawing;

namespace QuabeLix.UserControls
{
    /// <summary>
    /// A label that underlines its text while the pointer rests on it.
    /// </summary>
    public class LinkLabelModern : System.Windows.Forms.Label
    {
        /// <summary> 
        /// Variable nécessaire au concepteur.
        /// </summary>
        private System.ComponentModel.Container components;

        public LinkLabelModern()
        {
            // Cet appel est requis par le concepteur.
            InitializeComponent();
        }

        /// <summary> 
        /// Nettoyage des ressources utilisées.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Code généré par le Concepteur de composants
        /// <summary> 
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            // 
            // LinkLabelModern
            //
            this.MouseHover += new System.EventHandler(LinkLabelModern_MouseHover);
            this.MouseLeave += new System.EventHandler(LinkLabelModern_MouseLeave);
        }

        private void LinkLabelModern_MouseHover(object sender, System.EventArgs e)
        {
            // MouseHover fires only after the pointer has paused, so the underline appears with a
            // delay. The new Font is built from the current one, with the underline added to its style.
            Font = new Font(Font, Font.Style | FontStyle.Underline);
        }

        private void LinkLabelModern_MouseLeave(object sender, System.EventArgs e)
        {
            // Takes the underline off again, so the style used before hovering (bold, italic) stays.
            Font = new Font(Font, Font.Style & ~FontStyle.Underline);
        }

        #endregion
    }
}
