using System;
using GalvoMex;

namespace System.Windows.Forms {

    public static class ControlExtensionMethods {

        ///<summary>Методы расширения для компонента. Выполняется метод в основном потоке приложения с возвратом результата. </summary>
        public static TResult InvokeEx<TControl, TResult>(this TControl control, Func<TControl, TResult> func) where TControl : Control {
            TResult funcResult;

            var result = control.TryInvokeEx(func, out funcResult);
            if (!result) {
                // The cast holds because TryInvokeEx builds every failure as a FailedResult.
                ExceptionHandler.HandleException(((FailedResult)result).Exception);
            }

            return funcResult;
        }

        ///<summary>Методы расширения для компонента. Выполняется метод в основном потоке приложения. </summary>
        public static void InvokeEx<TControl>(this TControl control, Action<TControl> action) where TControl : Control {
            // Returning the control itself only adapts the Action to the Func overload, and the
            // value is discarded.
            control.InvokeEx<TControl, TControl>(c => {
                                                     action(c);

                                                     return c;
                                                 });
        }

        ///<summary>Методы расширения для компонента. Выполняется метод в основном потоке приложения </summary>
        public static void InvokeEx<TControl>(this TControl control, Action action) where TControl : Control {
            control.InvokeEx<TControl>(c => action());
        }

        ///<summary>Методы расширения для компонента. Выполняется метод в основном потоке приложения с возвратом результата выполнения метода и статуса выполнения метода. </summary>
        public static Result TryInvokeEx<TControl, TResult>(this TControl control, Func<TControl, TResult> func, out TResult funcResult) where TControl : Control {
            Result result = null;

            // On any failure the caller gets default(TResult).
            funcResult = default(TResult);

            try {
                var method = new Func<TControl, TResult>(c => {
                                                             // Failures inside func are caught here, on the
                                                             // thread that runs it, so they come back as a
                                                             // FailedResult instead of being rethrown through
                                                             // Invoke.
                                                             try {
                                                                 var _funcResult = func(c);

                                                                 result = Result.OKResult;

                                                                 return _funcResult;
                                                             } catch (Exception exception) {
                                                                 result = new FailedResult(exception);
                                                             }
                                                             return default(TResult);
                                                         });

                // Invoke blocks until the UI thread has run the delegate and returns its value as
                // object, hence the cast. On the UI thread itself the delegate is called directly,
                // because marshalling is not needed there.
                funcResult = control.InvokeRequired ? (TResult)control.Invoke(method, new object[] { control }) : method(control);
            } catch (Exception exception) {
                result = new FailedResult(exception);
            }

            return result;
        }

        ///<summary>Методы расширения для компонента. Выполняется метод в основном потоке приложения с возвратом статуса выполнения метода. </summary>
        public static Result TryInvokeEx<TControl>(this TControl control, Action<TControl> action) where TControl : Control {
            TControl funcResult;

            return control.TryInvokeEx<TControl, TControl>(c => {
                                                               action(c);

                                                               return c;
                                                           }, out funcResult);
        }

        ///<summary>Методы расширения для компонента. Выполняется метод в основном потоке приложения с возвратом статуса выполнения метода. </summary>
        public static Result TryInvokeEx<TControl>(this TControl control, Action action) where TControl : Control {
            return control.TryInvokeEx<TControl>(c => action());
        }

        ///<summary>Методы расширения для компонента. Выполняется метод в основном потоке приложения асинхронно </summary>
        public static void BeginInvokeEx(this Control control, Action action) {
            // Off the UI thread the action is queued and this call returns at once. Its exceptions
            // do not reach the caller or ExceptionHandler here. On the UI thread it runs
            // immediately and synchronously, so exceptions propagate to the caller.
            if (control.InvokeRequired) {
                control.BeginInvoke(action);
            } else {
                action();
            }
        }

    }

}
