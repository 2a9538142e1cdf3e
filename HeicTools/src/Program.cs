/*
 * Converts one HEIC image to a JPEG from the command line. Arguments are parsed into local
 * settings and then checked; any problem prints messages and the help text and exits with code 1
 * before any decoding starts. The decoder loads the input stream and returns its default image as
 * BGRA bytes. Those bytes are copied into a WPF bitmap, which the JPEG encoder writes to the
 * output file at the chosen quality. Exceptions print their details and exit with code 1; success
 * exits with code 0.
 */
using Openize.Heic.Decoder;
using System;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows;

namespace HeicTools
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                string inputFilename = null;
                string outputFilename = null;
                bool showHelp = false;
                bool overwriteOutput = false;
                int quality = 75;

                // Options that take a value consume the next argument through i++, so the loop
                // skips it. Unrecognized arguments are ignored.
                for (int i = 0; i < args.Length; i++)
                {
                    // Counts the arguments after the current one; for 3 arguments at i = 2 it is
                    // 0, so a trailing "-i" with no value matches no branch and is ignored.
                    int followArguments = args.Length - (i + 1);
                    if ((args[i] == "-i" || args[i] == "-input") && followArguments >= 1)
                    {
                        inputFilename = args[i + 1];
                        i++;
                    }
                    else if ((args[i] == "-o" || args[i] == "-output") && followArguments >= 1)
                    {
                        outputFilename = args[i + 1];
                        i++;
                    }
                    else if (args[i] == "-?")
                    {
                        showHelp = true;
                    }
                    else if (args[i] == "-ow" || args[i] == "-overwrite")
                    {
                        overwriteOutput = true;
                    }
                    else if ((args[i] == "-q" || args[i] == "-quality") && followArguments >= 1)
                    {
                        int q;
                        // Accepts 1 to 100 inclusive; a non-numeric or out-of-range value ends the
                        // process at once with code 1.
                        if (int.TryParse(args[i + 1], out q) && q >= 1 && q <= 100)
                        {
                            quality = q;
                        }
                        else
                        {
                            Console.WriteLine("Invalid quality value 10..100");
                            Environment.Exit(1);
                        }
                        i++;
                    }
                }

                // The default output path swaps the input's extension, so "photo.heic" becomes
                // "photo.jpg".
                if (string.IsNullOrEmpty(outputFilename) && !string.IsNullOrEmpty(inputFilename))
                {
                    outputFilename = Path.ChangeExtension(inputFilename, ".jpg");
                }

                bool missingArgs = false;

                if (string.IsNullOrEmpty(inputFilename))
                {
                    Console.WriteLine("Missing input file");
                    Console.WriteLine();
                    missingArgs = true;
                }

                // File.Exists returns false for a null or empty path, so a missing -i prints this
                // message as well as the one above.
                if (!File.Exists(inputFilename))
                {
                    Console.WriteLine("Input file don't exists");
                    Console.WriteLine();
                    missingArgs = true;
                }

                if (string.IsNullOrEmpty(outputFilename))
                {
                    Console.WriteLine("Missing output file");
                    Console.WriteLine();
                    missingArgs = true;
                }

                // With -ow an existing output is deleted here, so the next check fires only when
                // overwriting was not requested.
                if (File.Exists(outputFilename) && overwriteOutput)
                {
                    File.Delete(outputFilename);
                }

                if (File.Exists(outputFilename) && !overwriteOutput)
                {
                    Console.WriteLine("Output file exists. Use -ow to overwrite");
                    Console.WriteLine();
                    missingArgs = true;
                }

                if (missingArgs)
                {
                    showHelp = true;
                }

                // Environment.Exit ends the process, so after any validation failure the
                // conversion below never runs.
                if (showHelp)
                {
                    Console.WriteLine("HeicTools");
                    Console.WriteLine("Example convert heic to jpg:");
                    Console.WriteLine("    HeicTools.exe -i \"input.heic\" -o \"output.jpg\"");
                    Console.WriteLine();
                    Console.WriteLine("Arguments:");
                    Console.WriteLine("    -i \"Input HEIC file\"");
                    Console.WriteLine("    -o \"Ouput file\"");
                    Console.WriteLine("    -ow    Overwrite if file exists");
                    Console.WriteLine("    -?     Show this help");
                    Environment.Exit(1);
                }


                using (FileStream fs = new FileStream(inputFilename, FileMode.Open, FileAccess.Read))
                {
                    var heicImage = HeicImage.Load(fs);
                    // Bgra32 uses 4 bytes per pixel, which matches the WPF pixel format and the
                    // stride below.
                    byte[] data = heicImage.DefaultImage.GetByteArray(PixelFormat.Bgra32);

                    int width = (int)heicImage.Width;
                    int height = (int)heicImage.Height;

                    var bmp = new WriteableBitmap(width, height, 72, 72, System.Windows.Media.PixelFormats.Bgra32, null);

                    var rect = new System.Windows.Int32Rect(0, 0, width, height);

                    // Stride is the byte length of one row, for example 400 for a width of 100.
                    bmp.WritePixels(rect, data, 4 * width, 0);


                    // OpenOrCreate does not truncate, but execution reaches here only when the
                    // output file did not exist or was deleted above.
                    using (FileStream outStream = new FileStream(outputFilename, FileMode.OpenOrCreate))
                    {
                        JpegBitmapEncoder encoder = new JpegBitmapEncoder() {  QualityLevel = quality };
                        encoder.Frames.Add(BitmapFrame.Create(bmp));
                        encoder.Save(outStream);
                    }
                }


            }
            catch (Exception ex)
            {
                // Any decode, bitmap or file error prints its full details, including the stack
                // trace.
                Console.WriteLine(ex.ToString());
                Environment.Exit(1);
            }

            Environment.Exit(0);
        }
    }
}
