/*
 * Posts a password-grant form to an OpenID Connect token endpoint and checks whether the reply
 * carries an access token. The HttpClient methods store, show or return the reply. POST_good is a
 * synchronous HttpWebRequest version that URL-encodes the given login and password. Another sample
 * posts a fixed form to a second local address and prints the reply. AsyncUtil lets synchronous
 * code block on the async methods by running them on the thread pool.
 */
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TaldeNix {

    public class CAuth_test {
        public CAuth_test() { }

        /// <summary>
        /// All members are static, so nothing is kept between calls except what zzz2 writes to
        /// rbTest___.resp.
        /// </summary>
        public class asyncTest {

            #region //StackOverHelp (22.11.2023)
            /// <summary>
            /// Keeps the raw reply in rbTest___.resp without inspecting it; PostAsync does not
            /// throw on an error status, so an error body is stored just like a token reply.
            /// </summary>
            public static async Task zzz2() {
                using var client = new System.Net.Http.HttpClient();
                var values = new Dictionary<string, string> {
                   { "client_id", "YOUR_CLIENT_ID" },
                   { "grant_type", "password" },
                   { "scope", "openid" },
                   { "username", "testuser" },
                   { "password", "YOUR_PASSWORD" }
                };
                var content = new System.Net.Http.FormUrlEncodedContent(values);
                using var response = await client.PostAsync("http://localhost:8080/auth/realms/master/protocol/openid-connect/token", content);
                var responseString = await response.Content.ReadAsStringAsync();
                rbTest___.resp = responseString;
            }
            /// <summary>
            /// A message box appears only when the body contains "access_token"; any other answer
            /// shows nothing, and a failed request faults the returned task for the caller.
            /// </summary>
            public static async Task zzz() {
                using var client = new System.Net.Http.HttpClient();
                var values = new Dictionary<string, string>  {
                   { "client_id", "YOUR_CLIENT_ID" },
                   { "grant_type", "password" },
                   { "scope", "openid" },
                   { "username", "testuser" },
                   { "password", "YOUR_PASSWORD" }
               };
                var content = new System.Net.Http.FormUrlEncodedContent(values);
                using var response = await client.PostAsync("http://localhost:8080/auth/realms/master/protocol/openid-connect/token", content);
                var responseString = await response.Content.ReadAsStringAsync();
                var res = responseString.Contains("access_token");
                if (res) { MessageBox.Show("ok3"); } //210922 проверяем в тестовом реалме сервера  ошибку при открытии окна пользователя
            }
            /// <summary>
            /// Returns the body whether the server issued a token or an error, so the caller must
            /// check it, for example with Contains("access_token") as zzz does.
            /// </summary>
            public static async Task<string> zzzTask() {
                using var client = new System.Net.Http.HttpClient();
                var values = new Dictionary<string, string> {
                   { "client_id", "YOUR_CLIENT_ID" },
                   { "grant_type", "password" },
                   { "scope", "openid" },
                   { "username", "testuser" },
                   { "password", "YOUR_PASSWORD" }
                };
                var content = new System.Net.Http.FormUrlEncodedContent(values);
                using var response = await client.PostAsync("http://localhost:8080/auth/realms/master/protocol/openid-connect/token", content);
                var responseString = await response.Content.ReadAsStringAsync();
                var res = responseString.Contains("access_token");
                return responseString;
            }

            #endregion

            #region //Function to get response from web request
            /// <summary>
            /// Always returns the empty string; no request is made.
            /// </summary>
            public static String CallFoo() {
                String result = "";
                return result;

            }
            /// <summary>
            /// Returns true only when the server answers without error and the body contains
            /// "access_token"; a rejected password makes GetResponse throw on the error status, and
            /// the catch turns that into false.
            /// </summary>
            public static bool POST_good(string login, string passw) {
                String result = "";

                var request = (HttpWebRequest)WebRequest.Create("http://localhost:8080/auth/realms/master/protocol/openid-connect/token");

                var postData = "client_id=YOUR_CLIENT_ID";
                postData += "&grant_type=password";
                postData += "&scope=openid";
                // Only the caller's values are encoded, so an & or = in a password cannot split
                // the form into extra fields.
                postData += "&username=" + WebUtility.UrlEncode(login);
                postData += "&password=" + WebUtility.UrlEncode(passw);

                var data = new UTF8Encoding();
                var byte1 = data.GetBytes(postData);

                //строим запрос
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                // ContentLength is the UTF-8 byte count, not the string length, and must be set
                // before GetRequestStream opens the body.
                request.ContentLength = byte1.Length;

                //Записываем данные в поток запроса
                using (var stream = request.GetRequestStream()) { stream.Write(byte1, 0, byte1.Length); }

                //Получаем ответ
                HttpWebResponse response1;
                // Every exception from GetResponse maps to false, but failures while writing the
                // request stream above propagate to the caller.
                try { response1 = (HttpWebResponse)request.GetResponse(); } catch { return false; }

                using (response1) result = new StreamReader(response1.GetResponseStream()).ReadToEnd();
                return result.Contains("access_token");
            }

            #endregion
            #region //WIN5.nеплохой поиск2

            /// <summary>
            /// Reads the whole body as UTF-8; disposing the reader also closes the response stream.
            /// </summary>
            private static string GetResponseText(WebResponse response) {
                var encoding = Encoding.UTF8;
                using (var reader = new StreamReader(response.GetResponseStream(), encoding)) {
                    return reader.ReadToEnd();
                }
            }


            /// <summary>
            /// Writes the request body synchronously, awaits only the response, and prints the
            /// reply to the console.
            /// </summary>
            static async Task PostRequestAsync() {
                // Создаем запрос
                WebRequest request = WebRequest.Create("http://localhost:5374/Home/PostData");
                // устанавливаем метод
                request.Method = "POST";
                // Создаем тело запроса
                string data = "sName=Hello world!";
                // конвертируем строку в массив байтов
                byte[] byteArray = Encoding.UTF8.GetBytes(data);
                // Устанавливаем ContentType
                request.ContentType = "application/x-www-form-urlencoded";
                // Устанавливаем заголовок Content-Length
                request.ContentLength = byteArray.Length;
                // Записываем данные в поток запроса
                using (Stream dataStream = request.GetRequestStream()) {
                    dataStream.Write(byteArray, 0, byteArray.Length);
                }
                // Получаем ответ
                WebResponse response = await request.GetResponseAsync();
                // Получаем поток, связанный с ответом сервера
                using (Stream stream = response.GetResponseStream()) {
                    using (StreamReader reader = new StreamReader(stream)) {
                        // читаем и выводим ответ
                        Console.WriteLine(reader.ReadToEnd());
                    }
                }
                // закрываем поток
                response.Close();
                Console.WriteLine("Запрос выполнен...");
            }


            #endregion

        } //конец class asyncTest
        #region /// AsyncUtil Поиск ошибки "необходимо включить ожидание" Решение: вызвать функцию в синхронном режиме => Ошибка исчезла!
        /// <summary>
        /// The factory starts delegates on the default thread-pool scheduler rather than the
        /// caller's context, so awaits inside resume on pool threads instead of the calling thread
        /// that GetResult blocks.
        /// </summary>
        public static class AsyncUtil {
            private static readonly TaskFactory _taskFactory = new TaskFactory(CancellationToken.None, TaskCreationOptions.None, TaskContinuationOptions.None, TaskScheduler.Default);

            /// <summary>
            /// StartNew on an async delegate yields Task&lt;Task&gt;; Unwrap waits for the whole
            /// async method, and GetResult rethrows its exception directly rather than as an
            /// AggregateException.
            /// </summary>
            public static void RunSync(Func<Task> task) => _taskFactory.StartNew(task).Unwrap().GetAwaiter().GetResult();

            /// <summary>
            /// Same for methods with a result, e.g. RunSync(() =&gt; zzzTask()) returns the reply
            /// body.
            /// </summary>
            public static TResult RunSync<TResult>(Func<Task<TResult>> task) => _taskFactory.StartNew(task).Unwrap().GetAwaiter().GetResult();
        }
        #endregion
    }
}
