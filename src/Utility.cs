/*
 * Test-data helpers that callers invoke by name. Each returns a JObject whose "status" is "Pass"
 * or "Fail" and whose "message" holds either the generated value or a usage hint. The inputs come
 * in as strings and are converted inside a try block, so bad input gives a Fail result instead of
 * an exception. Image_comparison differs from the rest: it reduces both images to a 256-bit
 * brightness hash and compares the share of matching bits with an acceptance percentage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AutomationStudioAPI
{
    public class Utility:GenericClass
    {
        public Newtonsoft.Json.Linq.JObject GenerateRandomString(string TotalLength)
        {
            Newtonsoft.Json.Linq.JObject FinalResult = new Newtonsoft.Json.Linq.JObject();
            FinalResult["message"] = "";
            FinalResult["status"] = "Pass"; 
            try
            {
                // A non-numeric length throws and gives the Fail usage message. A zero or negative
                // length skips the loop, so the message is empty.
                int resultlength = Convert.ToInt32(TotalLength);
                StringBuilder builder = new StringBuilder();
                Random random = new Random();
                for (int i = 0; i < resultlength; i++)
                {
                    // Floor(26 × [0,1) + 65) lies in 65 to 90, the ASCII codes of 'A' to 'Z'. For
                    // example, NextDouble 0.5 gives floor(78) = 78, which is 'N'.
                    char ch = Convert.ToChar(Convert.ToInt32(Math.Floor(26 * random.NextDouble() + 65)));
                    builder.Append(ch);
                }
                FinalResult["message"] = builder.ToString();
            }
            catch(Exception)
            {
                FinalResult["status"] = "Fail";
                FinalResult["message"] = "Please call function in correct way,example:GenerateRandomString(4)"; 
            }

            return FinalResult;
        }
        public Newtonsoft.Json.Linq.JObject GenerateRandomNumber(string MinimumRange, string MaximumRange)
        {
            Newtonsoft.Json.Linq.JObject FinalResult = new Newtonsoft.Json.Linq.JObject();
            FinalResult["message"] = "";
            FinalResult["status"] = "Pass";
            try
            {

                Random random = new Random();
                // Random.Next excludes its upper bound, so (100, 99999) yields 100 to 99998. A
                // minimum larger than the maximum throws and gives the Fail message.
                FinalResult["message"] = random.Next(Convert.ToInt32(MinimumRange), Convert.ToInt32(MaximumRange)).ToString();
            }
            catch (Exception)
            {
                FinalResult["status"] = "Fail";
                FinalResult["message"] = "Please call function in correct way,example:GenerateRandomNumber(100,99999)";
            }
            return FinalResult;

        }
        public Newtonsoft.Json.Linq.JObject GeneratePhoneNumber()
        {
            Newtonsoft.Json.Linq.JObject FinalResult = new Newtonsoft.Json.Linq.JObject();
            FinalResult["message"] = "";
            FinalResult["status"] = "Pass";
            try
            {
                Random random = new Random();
                // Random.Next(1, 9) gives a first digit of 1 to 8, and the second call gives nine
                // digits, so the result always has ten digits with no leading zero.
                string firstPhnoeno = random.Next(1, 9).ToString();
                string secondPhonesno = random.Next(100000000, 999999999).ToString();
                FinalResult["message"] = firstPhnoeno + secondPhonesno;
            }
            catch (Exception)
            {
                FinalResult["status"] = "Fail";
                FinalResult["message"] = "Please call function in correct way,example:GeneratePhoneNumber()";
            }
            return FinalResult;

        }
        public Newtonsoft.Json.Linq.JObject GenerateUniqueNumber()
        {
            Newtonsoft.Json.Linq.JObject FinalResult = new Newtonsoft.Json.Linq.JObject();
            FinalResult["message"] = "";
            FinalResult["status"] = "Pass";
            try
            {
                // "HH" is the 24-hour clock, so 01:05 and 13:05 on the same day give different
                // values. Two calls within the same second give the same value.
                FinalResult["message"] = DateTime.Now.ToString("ddMMyyyyHHmmss").ToString();
            }
            catch (Exception)
            {
                FinalResult["status"] = "Fail";
                FinalResult["message"] = "Please call function in correct way,example:GenerateUniqueNumber()";
            }
            return FinalResult;

        }
        public Newtonsoft.Json.Linq.JObject GenerateEmail()
        {
            Newtonsoft.Json.Linq.JObject FinalResult = new Newtonsoft.Json.Linq.JObject();
            FinalResult["message"] = "";
            FinalResult["status"] = "Pass";
            try
            {
                // This uses the same timestamp as GenerateUniqueNumber, so addresses repeat within
                // a second.
                string GeneratedEmail = "QAAutomator" + DateTime.Now.ToString("ddMMyyyyHHmmss").ToString() + "@test.com";
                FinalResult["message"] = GeneratedEmail;
            }
            catch (Exception)
            {
                FinalResult["status"] = "Fail";
                FinalResult["message"] = "Please call function in correct way,example:GenerateEmail()";
            }
            return FinalResult;
        }
        public Newtonsoft.Json.Linq.JObject SelectCurrentDate(string DateTemplate)
        {
            Newtonsoft.Json.Linq.JObject FinalResult = new Newtonsoft.Json.Linq.JObject();
            FinalResult["message"] = "";
            FinalResult["status"] = "Pass";
            try
            {
                // The caller's template is a .NET format string, and "mm" there means minutes
                // while "MM" means month; an invalid template throws and gives the Fail message.
                FinalResult["message"] = DateTime.Now.ToString(DateTemplate).ToString();
            }
            catch (Exception)
            {
                FinalResult["status"] = "Fail";
                FinalResult["message"] = "Please call function in correct way,example:SelectCurrentDate(mm/dd/yyyy)";
            }
            return FinalResult;
        }
        public Newtonsoft.Json.Linq.JObject GetCurrentYear()
        {
            Newtonsoft.Json.Linq.JObject FinalResult = new Newtonsoft.Json.Linq.JObject();
            FinalResult["message"] = "";
            FinalResult["status"] = "Pass";
            try
            {
                FinalResult["message"] = DateTime.Now.ToString("yyyy").ToString();
            }
            catch (Exception)
            {
                FinalResult["status"] = "Fail";
                FinalResult["message"] = "Please call function in correct way,example:GetCurrentYear()";
            }
            return FinalResult;
        }
        public Newtonsoft.Json.Linq.JObject GetCurrentMonth()
        {
            Newtonsoft.Json.Linq.JObject FinalResult = new Newtonsoft.Json.Linq.JObject();
            FinalResult["message"] = "";
            FinalResult["status"] = "Pass";
            try
            {
                FinalResult["message"] = DateTime.Now.ToString("MM").ToString();
            }
            catch (Exception)
            {
                FinalResult["status"] = "Fail";
                FinalResult["message"] = "Please call function in correct way,example:GetCurrentMonth()";
            }
            return FinalResult;
        }

        public Newtonsoft.Json.Linq.JObject GetCurrentDate()
        {
            Newtonsoft.Json.Linq.JObject FinalResult = new Newtonsoft.Json.Linq.JObject();
            FinalResult["message"] = "";
            FinalResult["status"] = "Pass";
            try
            {
                string Outputday= DateTime.Now.ToString("dd").ToString();
                // Drops the leading zero only for days 1 to 9, so "05" becomes "5", while "10",
                // "20" and "30" are below the check and keep their zeros.
                if(Convert.ToInt32(Outputday)<10)
                {
                    Outputday= Outputday.Replace("0","");
                }
                FinalResult["message"] = Outputday;
            }
            catch (Exception)
            {
                FinalResult["status"] = "Fail";
                FinalResult["message"] = "Please call function in correct way,example:GetCurrentDate()";
            }
            return FinalResult;
        }
        public Newtonsoft.Json.Linq.JObject SelectFutureDate(string nextday, string DateTemplate)
        {
            Newtonsoft.Json.Linq.JObject FinalResult = new Newtonsoft.Json.Linq.JObject();
            FinalResult["message"] = "";
            FinalResult["status"] = "Pass";
            try
            {
                string date;
                DateTime dt = DateTime.Now;
                // A negative count moves the date into the past; a non-numeric count throws and
                // gives the Fail message.
                dt = dt.AddDays(Convert.ToInt32(nextday));
                date = dt.ToString(DateTemplate).ToString();
                FinalResult["message"] = date;
            }
            catch (Exception)
            {
                FinalResult["status"] = "Fail";
                FinalResult["message"] = "Please call function in correct way,example:SelectFutureDate(2,mm/dd/yyyy)";
            }
            return FinalResult;
        }
        public Newtonsoft.Json.Linq.JObject Image_comparison(string Image1, string Image2, string AcceptancePerctange)
        {
            Newtonsoft.Json.Linq.JObject FinalResult = new Newtonsoft.Json.Linq.JObject();
            try
            {
                // Stays at 100, which demands all 256 hash bits to match, when the acceptance
                // value is missing or not a whole number.
                int AcceptancePercentage = 100;
                try
                {
                    AcceptancePercentage = Convert.ToInt32(AcceptancePerctange);
                }
                catch (Exception)
                {
                }
                List<bool> hash1, hash2;
                // Each bitmap is disposed right after hashing. A bad path makes the constructor
                // throw, which leads to the image-path Fail message.
                using (System.Drawing.Bitmap bmp1 = new System.Drawing.Bitmap(Image1)) { hash1 = GetHash(bmp1); }
                using (System.Drawing.Bitmap bmp2 = new System.Drawing.Bitmap(Image2)) { hash2 = GetHash(bmp2); }
                // Counts the positions where both hashes agree; both lists have 256 entries, so
                // equal ranges from 0 to 256.
                int equal = hash1.Zip(hash2, (i, j) => i == j).Count(eq => eq);
                int PassPerctanage=equal * 100 / 256;
                // Integer arithmetic truncates both values. With acceptance 90 the threshold is
                // 23040 / 100 = 230, and 231 matching bits pass with a reported 23100 / 256 = 90
                // percent.
                int Calculatepercentage = 256 * AcceptancePercentage / 100;
                if (equal >= Calculatepercentage)
                {
                    FinalResult["message"] = "Both Image are '" + PassPerctanage + "%' identical.";
                    FinalResult["status"] = "Pass";
                }
                else
                {
                    FinalResult["message"] = "Both Image are '" +PassPerctanage+ "%' identical.";
                    FinalResult["status"] = "Fail";
                }
            }
            catch (Exception)
            {
                FinalResult["message"] = "Image Path is not correct for Image comparison.";
                FinalResult["status"] = "Fail";
            }
            return FinalResult;
        }
        /// <summary>
        /// Scales the image to 16 × 16 and records, row by row, whether each pixel's brightness is
        /// below 0.5. The result is a 256-entry list, so hashes of any two image sizes can be
        /// compared position by position.
        /// </summary>
        private List<bool> GetHash(System.Drawing.Bitmap bmpSource)
        {

            List<bool> lResult = new List<bool>();
            // The scaled copy is a new bitmap, so it is disposed after the loop, apart from the
            // caller's source image.
            System.Drawing.Bitmap bmpMin = new System.Drawing.Bitmap(bmpSource, new System.Drawing.Size(16, 16));
            for (int j = 0; j < bmpMin.Height; j++)
            {

                for (int i = 0; i < bmpMin.Width; i++)
                {
                    lResult.Add(bmpMin.GetPixel(i, j).GetBrightness() < 0.5f);
                }
            }
            bmpMin.Dispose();
            return lResult;
        }
    }
}
