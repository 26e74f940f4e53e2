/*
 * Drives a Chrome browser through data-driven form tests read from an Excel workbook. SetUp loads
 * the workbook once into two static tables (config from the first sheet, test cases from the
 * second), opens Chrome and navigates to the configured URL. EVLEFENMasters then fills form fields
 * for each test row, clicks an action, compares the lblError label with the expected output and
 * writes the verdict back into the test table. Its finally block renders the table as HTML result
 * files and disposes the driver. State lives in static fields, so SetUp must run before other
 * methods touch driver or the tables.
 */
namespace ConsoleApp_Selenium
{
    using OpenQA.Selenium;
    using OpenQA.Selenium.Chrome;
    using OpenQA.Selenium.IE;
    using OpenQA.Selenium.Support.UI;
    using System;
    using System.Data;
    using System.Data.OleDb;
    using System.IO;
    using System.Linq;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using OpenQA.Selenium.Interactions;
    using OpenQA.Selenium.Support.Extensions;
    using System.Configuration;
    class TestCases
    {
        /// <summary>
        /// Shared by all instances; each SetUp call replaces it with a new browser, and Logout
        /// disposes it.
        /// </summary>
        private static IWebDriver driver;

        private static IWebElement mnuElement;

        private static IWebElement submnuElement;
        private static IWebElement subsubElement;


        /// <summary>
        /// Set after the first workbook load, so later SetUp calls in the same process reuse the
        /// static tables.
        /// </summary>
        private static bool iFlag = false;


        private string LogDirectory = ConfigurationManager.AppSettings["LogDirectory"];

        private static int i = 8;

        /// <summary>
        /// Directory that holds TestCases.xls and receives the result files and output.txt.
        /// </summary>
        string strFilePath = ConfigurationManager.AppSettings["Excel"];
        string strFileReport = ConfigurationManager.AppSettings["ScreenShot"];
        /// <summary>
        /// Empty means run all Masters rows; otherwise a "first,last" pair of 1-based row numbers.
        /// </summary>
        private string TestcaseNo = ConfigurationManager.AppSettings["TestcaseNo"];

        private Actions builder;
        
     // Define varaibles at class level

        //Common Excel DataTabble
        private static DataTable dtcommon;
        private static DataTable dtExcel;

        //Common Excel DataTabble
        private static DataTable dtcommonConfig;

        private static DataTable dtExcelCount;

        /// <summary>
        /// Clicks the element whose ID is in column 5 of test row 8, then types the user name and
        /// password from columns 3 and 4 of the same row; the sleeps give the page time to render.
        /// </summary>
        public void LoginTransaction()
        {
            System.Threading.Thread.Sleep(3000);

            //To UserName and passwords
            driver.FindElement(By.Id(dtcommon.Rows[8][5].ToString())).Click();

            System.Threading.Thread.Sleep(2000);

            driver.FindElement(By.Id("htmlUserId")).SendKeys(dtcommon.Rows[8][3].ToString());
            driver.FindElement(By.Id("htmlPassword")).SendKeys(dtcommon.Rows[8][4].ToString());

            
            //To click on login button
            driver.FindElement(By.Id("btnLogin")).Click();


            builder = new Actions(driver);
        }

        /// <summary>
        /// Opens the workbook through the ACE OLE DB provider; HDR=YES makes each sheet's first row
        /// the column names and IMEX=1 reads mixed columns as text. Both static tables are replaced
        /// on every call.
        /// </summary>
        public void createDataTable(string strFilePath, string strFileName) // Calls the specified xls or xlsx
        {
            try
            {
                string TableName = "";
                dtcommonConfig = new DataTable();

                dtcommon = new DataTable();
                string excelConnectionString;

                DataSet ds = new DataSet();

                //connection String
                excelConnectionString = @"Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + strFilePath + "\\" + strFileName + ";Extended Properties='Excel 12.0 Xml;HDR=YES;IMEX=1;'";

                OleDbConnection connection = new OleDbConnection();
                connection.ConnectionString = excelConnectionString;

                connection.Open();
                // Takes the first two tables the schema lists: the first fills the config table,
                // the second the test cases. A workbook with fewer than two sheets throws on
                // Rows[c].
                for (int c = 0; c < 2; c++) // Calls the specified sheet
                {
                    TableName = connection.GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Tables, null).Rows[c]["TABLE_NAME"].ToString();

                    //Select query to get the excel individual sheets
                    using (OleDbDataAdapter da = new OleDbDataAdapter("SELECT * FROM [" + TableName + "]", connection))
                    {
                        if (c == 0)
                        {
                            da.Fill(dtcommonConfig);
                        }
                        else
                        {
                            da.Fill(dtcommon);
                        }
                    }
                }

                connection.Close();
            }

            catch (System.Data.SqlClient.SqlException e)
            {
                // Overwrites the log file with the exception and rethrows; SetUp catches it and
                // appends its own entry.
                File.WriteAllText(LogDirectory, e.ToString());
                throw e;
            }

            catch (Exception e)
            {
                File.WriteAllText(LogDirectory, e.ToString());
                throw e;
            }
        }


        /// <summary>
        /// Disposing the driver closes the browser, so SetUp must create a new driver before
        /// further use.
        /// </summary>
        public void Logout()
        {
            driver.Dispose();

        }

        public void EVLEFENMasters(string strfileName)
        {
            StringWriter sw = new StringWriter();
            HtmlTextWriter hw = new HtmlTextWriter(sw);

            try
            {
                // For example, "2,5" splits into "2" and "5".
                string[] TestNo = TestcaseNo.Split(',');

                int i1 = 0;

                int i2 = 0;


                int j = 0;


                SetUp("Masters");

                //To Filter the Datatable according to Module
                DataRow[] result = dtcommon.Select("Module='Masters'");
                // Copy then Clear keeps dtcommon's columns with no rows; ImportRow appends the
                // Masters rows in order, so TestCases.Rows[n] matches result[n], and results
                // written through result land in dtcommon.
                DataTable TestCases = dtcommon.Copy();
                TestCases.Clear();

                for (int i = 0; i < result.Length; i++)
                {
                    TestCases.ImportRow(result[i]);
                }
                //End

                if (TestcaseNo == "")
                {
                    // Row 0 is read as the field IDs, so a full run starts at row 1; i2 is an
                    // exclusive bound.
                    i1 = 1;
                    i2 = TestCases.Rows.Count;
                }

                else
                {
                    // "2,5" gives i1 = 1 and i2 = 4, so k runs 1 to 3.
                    i1 = Convert.ToInt32(TestNo[0]) - 1;
                    i2 = Convert.ToInt32(TestNo[1]) - 1;
                }


                for (int k = i1; k < i2; k++)
                {
                    //Select all data fields
                    for (int i = 6; i < Convert.ToInt32(TestCases.Rows[k]["Columns"]) + 4; i++)
                    {
                        // Row 0 of column i supplies the element ID and row k the value. With
                        // Columns = 5, i runs 6 to 8.
                        string Testinput = TestCases.Rows[0][i].ToString();

                        driver.FindElement(By.Id(Testinput)).Clear();
                        // If a row's Columns value yields no field columns, j keeps the previous
                        // row's index.
                        j = k;
                        driver.FindElement(By.Id(Testinput)).SendKeys(TestCases.Rows[k][i].ToString());
                    }

                    try
                    {
                        //To click on Module click
                        System.Threading.Thread.Sleep(2000);
                        // The Action column holds the ID of the control to click; a failed click
                        // is ignored so the label check still runs.
                        driver.FindElement(By.Id(TestCases.Rows[k]["Action"].ToString())).Click();


                    }
                    catch (Exception e)
                    {
                    }


                    // The page's lblError text is matched against ExpectedOutput, ignoring case.
                    if (driver.FindElement(By.Id("lblError")).Text.ToLower() == TestCases.Rows[j]["ExpectedOutput"].ToString().ToLower())
                    {
                        Console.WriteLine("Pass" + TestCases.Rows[j]["ExpectedOutput"].ToString());
                        result[j]["ActualOutput"] = driver.FindElement(By.Id("lblError")).Text;
                        result[j]["Status"] = "Pass";
                        result[j]["Time"] = DateTime.Now.ToString();
                    }

                    else
                    {
                        try
                        {
                            Console.WriteLine("Fail" + TestCases.Rows[j]["ExpectedOutput"].ToString());

                            result[j]["ActualOutput"] = driver.FindElement(By.Id("lblError")).Text;
                            result[j]["Status"] = "Fail";

                            result[j]["Time"] = DateTime.Now.ToString();


                            Console.WriteLine("Fail");
                            // output.txt is overwritten with "Fail" on each failing row; a passing
                            // row writes nothing to it.
                            File.WriteAllText(strFilePath + "\\" + "output.txt", "Fail");

                        }
                        catch (Exception e)
                        {
                            result[j]["ActualOutput"] = driver.FindElement(By.Id("lblError")).Text;
                            result[j]["Status"] = "Fail";

                            result[j]["Time"] = DateTime.Now.ToString();


                            Console.WriteLine("Fail");
                            File.WriteAllText(strFilePath + "\\" + "output.txt", "Fail");
                        }



                    }
                }
            }
            finally
            {
                // Runs even when the loop throws, so partial results are still saved; every
                // dtcommon row is rendered, not only Masters rows.
                dtcommon.AcceptChanges();

                // Create a basic DataGrid and fill it.
                System.Web.UI.WebControls.DataGrid dg = new DataGrid();
                dtcommon.AcceptChanges();
                dg.DataSource = dtcommon;
                dg.DataBind();

                // Render the DataGrid control to an HTML page.
                dg.RenderControl(hw);

                // Pass and Fail cells get background colours; the same HTML goes to the .xls file
                // and, wrapped in html tags, to index.html.
                File.WriteAllText(strFilePath + "\\" + strfileName + "_Results.xls", sw.ToString().Replace("<td>Fail</td>", "<td bgcolor='#FFA07A'>Fail</td>").Replace("<td>Pass</td>", "<td bgcolor='#8DDE84'>Pass</td>"));
                File.WriteAllText(strFilePath + "\\" + "index.html", "<html>" + sw.ToString().Replace("<td>Fail</td>", "<td bgcolor='#FFA07A'>Fail</td>").Replace("<td>Pass</td>", "<td bgcolor='#8DDE84'>Pass</td>") + "</html>");
                Logout();
            }

        }


        /// <summary>
        /// Accepts a pending alert if there is one, clicks btnLogin, then accepts a second alert. A
        /// missing alert throws and is ignored, as is any other error.
        /// </summary>
        public void Master_Login()
        {
            System.Threading.Thread.Sleep(2000);

            try
            {
                try
                {
                    driver.SwitchTo().Alert().Accept();
                }
                catch (Exception e)
                {
                }

                // The filter column name must match the config sheet's header text exactly.
                DataRow[] result = dtcommonConfig.Select("[Config Remakrs]='Admin'");
                DataTable TestCases = dtcommonConfig.Copy();
                TestCases.Clear();

                for (int i = 0; i < result.Length; i++)
                {
                    TestCases.ImportRow(result[i]);
                }

                driver.FindElement(By.Id("btnLogin")).Click();
                System.Threading.Thread.Sleep(4000);
                try
                {
                    driver.SwitchTo().Alert().Accept();
                }
                catch (Exception e)
                {
                }

                System.Threading.Thread.Sleep(5000);
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// The first call loads TestCases.xls from strFilePath, then each call opens a new Chrome
        /// browser at the URL in the third column of config row 0.
        /// </summary>
        public void SetUp(string strType)
        {
            try
            {
                if (!iFlag)
                {
                    createDataTable(strFilePath, "TestCases.xls");
                    iFlag = true;
                }

                driver = new ChromeDriver();
                driver.Navigate().GoToUrl(dtcommonConfig.Rows[0][2].ToString());
                System.Threading.Thread.Sleep(2000);

                if (strType == "Transactions")
                {
                    // Only "Transactions" logs in here; the "Masters" call from EVLEFENMasters
                    // skips it.
                    Master_Login();
                }

            }
            catch (Exception e)
            {
                // Errors are appended to the log and not rethrown, so the caller carries on.
                File.AppendAllText(LogDirectory, "SetUp " + e.ToString());
            }
        }


    }
}
