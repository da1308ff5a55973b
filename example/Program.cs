// The host's part, standing in for Crestron Home (a host program that is not
// rebuilt): it creates the driver as the host does, applies its configuration
// and pairings, and drives its lights.
// Run as Example ADDRESS PORT UNIVERSE LIGHTS (an empty address finds the node),
// then one command a line: pair N START FIXTURE, on N, off N, toggle N,
// level N I, hsv N H S, rgb N R G B.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.EntityModel;

using SOLNOTEC.Devices;
using SOLNOTEC.SDK.Enttec.Platform;

public static class Program
{
    public static void Main(string[] args)
    {
        using (var platform = new Platform(new DriverControllerCreationArgs(), new DriverImplementationResources()))
        {
            foreach (var item in platform.ConfigurationController.Args.Definition.Items)
                Console.WriteLine("item {0}/{1}: {2} = {3} ({4})", item.StepId, item.Id, item.Label, item.Value, item.Description);

            if (show(apply(platform.ConfigurationController, args)))
                foreach (var paired in platform.PairedDevices.Values)
                    Console.WriteLine("paired {0}: {1}", paired.UxCategory, paired.Light);

            string line;

            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);

                if (words.Length < 2)
                    continue;

                var number = int.Parse(words[1]);
                var found = platform.PairedDevices.Values.FirstOrDefault(p => p.Light.Number == number);

                if (found == null)
                {
                    Console.WriteLine("no light {0}", number);
                    continue;
                }

                var light = (DmxLight)found.Light;
                var values = words.Skip(2).Select(w => double.Parse(w, CultureInfo.InvariantCulture)).ToArray;

                switch (words[0])
                {
                    case "pair":   if (!show(apply(found.UxPairing.ConfigurationController, words.Skip(2).ToArray()))) continue; break;
                    case "on":     light.setOn(); break;
                    case "off":    light.setOff(); break;
                    case "toggle": light.setToggle(); break;
                    case "level":  light.I = values()[0]; light.setI(); break;
                    case "hsv":    light.H = values()[0]; light.S = values()[1]; light.setHSV(); break;
                    case "rgb":    light.R = (short)values()[0]; light.G = (short)values()[1]; light.B = (short)values()[2]; light.setRGB(); break;
                    default:       Console.WriteLine("unknown command {0}", words[0]); continue;
                }

                Console.WriteLine(light);
            }
        }
    }

    // Gives the words, in order, to the items the host lets the user edit,
    // and applies each step that was given a value.
    private static ConfigurationItemErrors apply(DataDrivenConfigurationController controller, string[] words)
    {
        var items = controller.Args.Definition.Items.Where(i => !i.IsReadOnly).Take(words.Length).ToList();
        var errors = new ConfigurationItemErrors();

        foreach (var step in items.Select(i => i.StepId).Distinct())
        {
            var values = new Dictionary<string, DriverEntityValue?>();
            long n;

            foreach (var item in items.Where(i => i.StepId == step))
            {
                var word = words[items.IndexOf(item)];
                values[item.Id] = item.Minimum.HasValue && long.TryParse(word, out n) ? new DriverEntityValue(n) : new DriverEntityValue(word);
            }

            foreach (var error in controller.Apply(DataDrivenConfigurationController.ApplyConfigurationAction.Modify, step, values) ?? new ConfigurationItemErrors())
                errors[error.Key] = error.Value;
        }

        return errors;
    }

    private static bool show(ConfigurationItemErrors errors)
    {
        foreach (var error in errors)
            Console.WriteLine("error {0}: {1}", error.Key, error.Value);

        return errors.Count == 0;
    }
}
