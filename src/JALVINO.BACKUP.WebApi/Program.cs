/*
 * Serves each public instance method declared on BackupAppService as a POST endpoint named by the
 * route segment. Its arguments are built by reflection from the query string and the JSON body,
 * and results that are not already a CommonResponse are wrapped in one.
 */
using System.Reflection;
using System.Text.Json;
using JALVINO.BACKUP.Application;
using JALVINO.BACKUP.Application.Models;

var app = WebApplication.Create(args);

app.MapPost("/api/backup/{endpoint}", async (HttpContext http, string endpoint) =>
{
    RequestContext context = new RequestContext
    {
        Client = http.Request.Headers["Client"],
        Action = http.Request.Headers["Action"],
        Endpoint = endpoint
    };
    MethodInfo method = typeof(BackupAppService).GetMethod(context.Endpoint, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
    if (method == null)
    {
        return Results.NotFound();
    }
    object result;
    try
    {
        // 业务接口(异步)按客户端与动作创建，客户设置接口用无参构造
        BackupAppService service = typeof(Task).IsAssignableFrom(method.ReturnType)
            ? new BackupAppService(context.Client, context.Action)
            : new BackupAppService();
        object[] arguments = new object[method.GetParameters().Length];
        foreach (ParameterInfo parameter in method.GetParameters())
        {
            // A parameter named path comes from the query string. Any other parameter is read from
            // the request body with the web JSON defaults: camelCase names, matched
            // case-insensitively.
            arguments[parameter.Position] = parameter.Name == "path"
                ? (string)http.Request.Query["path"]
                : await JsonSerializer.DeserializeAsync(http.Request.Body, parameter.ParameterType, JsonSerializerOptions.Web);
        }
        result = method.Invoke(service, arguments);
        if (result is Task task)
        {
            await task;
            // The task's value is only known at runtime, so after awaiting it is read through its
            // Result property by reflection.
            result = task.GetType().GetProperty("Result").GetValue(task);
        }
    }
    catch (Exception ex)
    {
        // Invoke wraps exceptions from a synchronous method in TargetInvocationException, so the
        // inner exception supplies the message.
        Exception error = ex is TargetInvocationException ? ex.InnerException : ex;
        return Results.Json(new CommonResponse { success = false, message = error.Message });
    }
    if (!(result is CommonResponse))
    {
        // A List<string> result, for example, becomes CommonResponse<List<string>> with data set
        // to that list.
        Type responseType = typeof(CommonResponse<>).MakeGenericType(result.GetType());
        object response = Activator.CreateInstance(responseType);
        responseType.GetProperty("data").SetValue(response, result);
        result = response;
    }
    return Results.Json(result);
});

app.Run();
