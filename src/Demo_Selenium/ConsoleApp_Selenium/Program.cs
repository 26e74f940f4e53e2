/*
 * Console entry point that reads the Module setting from the application configuration and, when
 * it is "Master", runs the Masters test suite through TestCases, with result files named after
 * Test_data1.
 */
namespace ConsoleApp_Selenium
{
    using OpenQA.Selenium;
    using OpenQA.Selenium.Chrome;
    using OpenQA.Selenium.IE;
    using OpenQA.Selenium.Support.UI;
    using System;
    using System.Data.OleDb;
    using System.IO;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using OpenQA.Selenium.Interactions;
    using OpenQA.Selenium.Support.Extensions;

    class Program
    {
        static void Main(string[] args)
        {
            //To write error Log  
            string path = System.Configuration.ConfigurationManager.AppSettings["LogDirectory"];

            try
            {
                //Set the flag for module one by one to call the methods
                string Module = System.Configuration.ConfigurationManager.AppSettings["Module"];

                TestCases objTestCases = new TestCases();

                // Excel name for the results
                string ExcelName = "Test_data1";
                
                //Masters module
                if (Module == "Master")
                {
                    // Any other Module value, or a missing one, ends the program without running
                    // tests.
                    Console.WriteLine("Testing Start for Master");
                    objTestCases.EVLEFENMasters(ExcelName);
                }
            }

            catch (Exception e)
            {
                File.AppendAllText(path, "Master " + e.ToString());
            }
        }
    }
}
