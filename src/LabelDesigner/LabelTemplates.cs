/*
 * The label templates that LabelSelection_View lists: first the custom label, whose dimensions
 * are kept in the settings (CL_*) and make its name, then one template per .ralleza file in the
 * Templates folder beside the program, shown with the PNG picture of the same name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LabelDesigner.Properties;

namespace LabelDesigner
{
    public class LabelTemplates
    {
        public List<LabelDefinition> labelDefinition = new List<LabelDefinition>();

        public LabelTemplates()
        {
            Settings settings = Settings.Default;
            labelDefinition.Add(new LabelDefinition(settings.CL_Width, settings.CL_Height, 1, settings.CL_Count,
                settings.CL_Top, settings.CL_Bottom, settings.CL_Bottom, settings.CL_Left, settings.CL_Between, settings.CL_Right,
                0, 0, string.Format("{0} x {1} mm", settings.CL_Width, settings.CL_Height), "", true));

            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates");
            if (Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder, "*.ralleza"))
                {
                    LabelDefinition definition = new LabelDefinition(0, 0, 1, 1, 0, 0, 0, 0, 0, 0, 0, 0, Path.GetFileNameWithoutExtension(file), file, false);
                    definition.Image = Path.ChangeExtension(file, ".png");
                    labelDefinition.Add(definition);
                }
            }
        }
    }
}
