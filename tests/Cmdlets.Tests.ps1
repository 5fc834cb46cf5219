# Cmdlet tests: imports the built module into pwsh and runs each cmdlet against the stand-in cluster
# and the stand-in controllers (which must be running). Prints "N passed, N failed".
param(
    [string]$Module = "$PSScriptRoot/../ValriVik.ClusterResource/src/Cmdlets/bin/Debug/net48/ValriVik.ClusterResource.Cmdlets.psd1"
)
$ErrorActionPreference = 'Stop'
Import-Module $Module
$seed = "$PSScriptRoot/../stubs/cluster-seed.xml"
$env:OCSR_CLUSTER_STATE = Join-Path ([IO.Path]::GetTempPath()) "ocsr-cmdlet-tests-$PID.xml"
$script:passed = 0
$script:failed = 0

function Reset-Cluster
{
    (Get-Content -Raw $seed).Replace('@HOST@', [Environment]::MachineName) | Set-Content $env:OCSR_CLUSTER_STATE
    Invoke-RestMethod -Method Post http://127.0.0.1:8099/reset | Out-Null
}

function Test([string]$Name, [scriptblock]$Body)
{
    Reset-Cluster
    try
    {
        & $Body
        $script:passed++
        Write-Host "PASS $Name"
    }
    catch
    {
        $script:failed++
        Write-Host "FAIL $Name : $_"
    }
}

function Assert($Condition, [string]$Message)
{
    if (-not $Condition) { throw $Message }
}

function Assert-Throws([scriptblock]$Body, [string]$Pattern)
{
    try { & $Body } catch { Assert ($_.Exception.Message -match $Pattern) "wrong error: $($_.Exception.Message)"; return }
    throw "no error, expected '$Pattern'"
}

function New-Credential([string]$User, [string]$Password)
{
    New-Object PSCredential($User, (ConvertTo-SecureString $Password -AsPlainText -Force))
}

# --- sites ---------------------------------------------------------------------------------------

Test 'Add-OcsrSite adds a site that Get-OcsrSite lists' {
    $added = Add-OcsrSite A
    Assert ($added.Name -eq 'A') 'Add-OcsrSite output'
    $site = Get-OcsrSite A
    Assert ($site.Name -eq 'A' -and $site.HostNodes.Count -eq 0 -and $site.Controllers.Count -eq 0) 'site not listed'
}

Test 'Site names are unique and looked up without regard to case' {
    Add-OcsrSite Alpha | Out-Null
    Add-OcsrSite Beta | Out-Null
    Assert-Throws { Add-OcsrSite ' ALPHA ' } 'already exists'
    Assert ((Get-OcsrSite).Count -eq 2) 'Get-OcsrSite without names lists all'
    Assert ((Get-OcsrSite al*).Name -eq 'Alpha') 'wildcard ignores case'
    Assert ($null -eq (Get-OcsrSite Gamma)) 'unknown site gives no output'
}

Test 'Remove-OcsrSite deletes a site and reports an unknown one' {
    Add-OcsrSite A | Out-Null
    Remove-OcsrSite a -Confirm:$false
    Assert ($null -eq (Get-OcsrSite A)) 'site still there'
    Remove-OcsrSite A -ErrorVariable err -ErrorAction SilentlyContinue
    Assert ($err[0].FullyQualifiedErrorId -like 'SiteNotFound*') 'no SiteNotFound error'
}

Test 'Move-OcsrHostNode moves a node from one site to another' {
    Add-OcsrSite A | Out-Null
    Add-OcsrSite B | Out-Null
    Move-OcsrHostNode node-b A -Confirm:$false
    Move-OcsrHostNode node-b b -Confirm:$false
    Assert ((Get-OcsrSite A).HostNodes.Count -eq 0) 'node left in old site'
    Assert ((Get-OcsrSite B).HostNodes -contains 'node-b') 'node not in new site'
    Move-OcsrHostNode node-b C -ErrorVariable err -ErrorAction SilentlyContinue
    Assert ($err[0].FullyQualifiedErrorId -like 'SiteNotFound*') 'no SiteNotFound error'
}

# --- controllers ---------------------------------------------------------------------------------

Test 'Add-OcsrController stores a controller that Get-OcsrController shows' {
    Add-OcsrController c1 -ManagementAddress 127.0.0.2 -Credential (New-Credential ocsr 'Secret-1') -ManagementProtocol HTTPS -Partner c2 | Out-Null
    $c = Get-OcsrController c1
    Assert ($c.ManagementAddress -eq '127.0.0.2' -and $c.Partner -eq 'c2' -and "$($c.ManagementProtocol)" -eq 'HTTPS') 'values'
    Assert ($c.Credential.UserName -eq 'ocsr' -and $c.Credential.GetNetworkCredential().Password -eq 'Secret-1') 'credential'
    Assert (-not (Select-String -Quiet -SimpleMatch 'Secret-1' $env:OCSR_CLUSTER_STATE)) 'password stored in clear text'
}

Test 'Controller names are unique and looked up without regard to case' {
    Add-OcsrController ctrlA -ManagementAddress 127.0.0.2 | Out-Null
    Assert-Throws { Add-OcsrController ' CTRLA' } 'already exists'
    Assert ((Get-OcsrController CTRL*).Name -eq 'ctrlA') 'wildcard ignores case'
    Assert ($null -eq (Get-OcsrController nothere)) 'unknown controller gives no output'
}

Test 'Set-OcsrController changes a controller and reports an unknown one' {
    Add-OcsrController c1 -ManagementAddress 127.0.0.2 -ManagementProtocol HTTPS | Out-Null
    Set-OcsrController c1 -Partner c2 | Out-Null
    Assert ("$((Get-OcsrController c1).ManagementProtocol)" -eq 'HTTPS') 'protocol changed though not given'
    $out = Set-OcsrController C1 -ManagementAddress 127.0.0.3 -ManagementProtocol HTTP -Credential (New-Credential root 'pw2')
    Assert ($out.ManagementAddress -eq '127.0.0.3') 'Set-OcsrController output'
    $c = Get-OcsrController c1
    Assert ($c.ManagementAddress -eq '127.0.0.3' -and "$($c.ManagementProtocol)" -eq 'HTTP' -and $c.Credential.UserName -eq 'root') 'not saved'
    Set-OcsrController c9 -ManagementAddress x -ErrorVariable err -ErrorAction SilentlyContinue
    Assert ($err[0].FullyQualifiedErrorId -like 'ControllerNotFound*') 'no ControllerNotFound error'
}

Test 'Move-OcsrController moves a controller between sites and checks both names' {
    Add-OcsrSite A | Out-Null
    Add-OcsrSite B | Out-Null
    Add-OcsrController c1 | Out-Null
    Move-OcsrController c1 A -Confirm:$false
    Move-OcsrController C1 B -Confirm:$false
    Assert ((Get-OcsrSite A).Controllers.Count -eq 0 -and (Get-OcsrSite B).Controllers -contains 'c1') 'not moved'
    Move-OcsrController c7 A -ErrorVariable err -ErrorAction SilentlyContinue
    Assert ($err[0].FullyQualifiedErrorId -like 'ControllerNotFound*') 'no ControllerNotFound error'
    Move-OcsrController c1 Z -ErrorVariable err2 -ErrorAction SilentlyContinue
    Assert ($err2[0].FullyQualifiedErrorId -like 'SiteNotFound*') 'no SiteNotFound error'
}

Test 'Remove-OcsrController deletes a controller and takes it out of its site' {
    Add-OcsrSite A | Out-Null
    Add-OcsrController c1 | Out-Null
    Move-OcsrController c1 A -Confirm:$false
    Remove-OcsrController C1 -Confirm:$false
    Assert ($null -eq (Get-OcsrController c1)) 'controller still there'
    Assert ((Get-OcsrSite A).Controllers.Count -eq 0) 'controller left in site'
    Remove-OcsrController c1 -ErrorVariable err -ErrorAction SilentlyContinue
    Assert ($err[0].FullyQualifiedErrorId -like 'ControllerNotFound*') 'no ControllerNotFound error'
}

# --- storage controllers (the stand-in controllers must be running) -------------------------------

function Set-Power([string]$Controller, [string]$State)
{
    Invoke-RestMethod -Method Post "http://127.0.0.1:8099/power/$Controller/$State" | Out-Null
}

Test 'Test-OcsrController says what is wrong with a controller, and nothing for a good one' {
    Add-OcsrController good -ManagementAddress 127.0.0.2 -Credential (New-Credential ocsr 'Passw0rd!') -ManagementProtocol HTTPS | Out-Null
    Add-OcsrController badpw -ManagementAddress 127.0.0.2 -Credential (New-Credential ocsr 'nope') | Out-Null
    Add-OcsrController weak -ManagementAddress 127.0.0.2 -Credential (New-Credential limited 'Passw0rd!') | Out-Null
    Add-OcsrController lonely -ManagementAddress 127.0.0.2 -Credential (New-Credential ocsr 'Passw0rd!') -Partner ghost | Out-Null
    Assert ($null -eq (Test-OcsrController good)) 'a good controller reported a problem'
    Assert ((Test-OcsrController badpw) -match 'user name or password') 'wrong password not reported'
    Assert ((Test-OcsrController weak) -match 'lacks the capabilities') 'missing capabilities not reported'
    Assert ((Test-OcsrController lonely) -match 'Partner controller ghost is not configured') 'missing partner not reported'
    Assert ((Test-OcsrController x -ManagementAddress 127.0.0.3 -Credential (New-Credential root 'Passw0rd!') -ManagementProtocol HTTP) -eq $null) 'given details'
    Set-Power filer-a off
    try { $r = Test-OcsrController good; Assert ($r -match 'could not be validated') "powered-off controller not reported: $r" }
    finally { Set-Power filer-a on }
    Assert-Throws { Test-OcsrController nothere } 'No controller named nothere'
}

# --- cluster resources ---------------------------------------------------------------------------

function Add-SeededControllers
{
    $c = New-Credential ocsr 'Passw0rd!'
    Add-OcsrSite A | Out-Null
    Add-OcsrSite B | Out-Null
    Add-OcsrController filer-a -ManagementAddress 127.0.0.2 -Credential $c -ManagementProtocol HTTPS -Partner filer-b | Out-Null
    Add-OcsrController filer-b -ManagementAddress 127.0.0.3 -Credential $c -ManagementProtocol HTTPS -Partner filer-a | Out-Null
    Move-OcsrController filer-a A -Confirm:$false
    Move-OcsrController filer-b B -Confirm:$false
    Move-OcsrHostNode ([Environment]::MachineName) A -Confirm:$false
    Move-OcsrHostNode node-b B -Confirm:$false
}

Test 'Set-OcsrMetroClusterResource changes what Get-OcsrMetroClusterResource shows' {
    Set-OcsrMetroClusterResource 'MetroCluster Resource 1' -PrimaryControllerName filer-b -RestartFailedCsvs $true | Out-Null
    $r = Get-OcsrMetroClusterResource 'metrocluster*'
    Assert ($r.PrimaryControllerName -eq 'filer-b' -and $r.RestartFailedCsvs -and $r.SetPreferredOwners) "shown: $r"
    Assert-Throws { Set-OcsrMetroClusterResource 'SnapMirror Resource 1' -PrimaryControllerName x } 'is not a MetroCluster resource'
    Assert-Throws { Set-OcsrMetroClusterResource nothere -PrimaryControllerName x } 'No resource named nothere'
}

Test 'Test-OcsrMetroClusterResource checks the primary controller and its partner' {
    Add-SeededControllers
    Assert ($null -eq (Test-OcsrMetroClusterResource 'MetroCluster Resource 1')) 'a good pair reported a problem'
    Set-OcsrController filer-a -Partner ghost -ManagementProtocol HTTPS | Out-Null
    Assert ((Test-OcsrMetroClusterResource 'MetroCluster Resource 1') -eq 'Controller ghost is not defined') 'missing partner not reported'
}

Test 'Set-OcsrSnapMirrorResource changes what Get-OcsrSnapMirrorResource shows' {
    Set-OcsrSnapMirrorResource 'SnapMirror Resource 1' -RpoMinutes 30 -SnapMirrorSchedule '15 * * *' | Out-Null
    $r = Get-OcsrSnapMirrorResource
    Assert ($r.RpoMinutes -eq 30 -and $r.SnapMirrorSchedule -eq '15 * * *' -and $r.SnapMirrorLocation2 -eq 'filer-b:smvol_mirror') "shown: $r"
    Assert-Throws { Set-OcsrSnapMirrorResource 'MetroCluster Resource 1' -RpoMinutes 1 } 'is not a SnapMirror resource'
}

Test 'Test-OcsrSnapMirrorResource checks a resource and given locations' {
    Add-SeededControllers
    Assert ($null -eq (Test-OcsrSnapMirrorResource 'SnapMirror Resource 1')) 'a good mirror reported a problem'
    $problems = Test-OcsrSnapMirrorResource -SnapMirrorLocation1 filer-a:smvol -SnapMirrorLocation2 filer-b:nothere -SnapMirrorSchedule '0 * * *'
    Assert ($problems -contains 'Volume filer-b:nothere does not exist') "problems: $problems"
}

Test 'Set-MetroClusterResource stores what Get-MetroClusterResource shows' {
    Set-MetroClusterResource 'MetroCluster Resource 1' -PrimaryHostname 127.0.0.2 -PrimaryCredential (New-Credential ocsr 'Secret-2') -PrimaryRequireSSL -SecondaryHostname 127.0.0.3 -SecondaryCredential (New-Credential root 'Secret-3') -SecondaryRequireSSL:$false
    $r = Get-MetroClusterResource 'metrocluster resource 1'
    Assert ($r.PrimaryHostname -eq '127.0.0.2' -and $r.PrimaryRequireSSL -and -not $r.SecondaryRequireSSL -and $r.SecondaryHostname -eq '127.0.0.3') "shown: $r"
    Assert ($r.PrimaryCredential.GetNetworkCredential().Password -eq 'Secret-2' -and $r.SecondaryCredential.UserName -eq 'root') 'credentials'
    Set-MetroClusterResource 'MetroCluster Resource 1' -SecondaryHostname 127.0.0.4
    $r = Get-MetroClusterResource
    Assert ($r.SecondaryHostname -eq '127.0.0.4' -and $r.PrimaryRequireSSL) "SSL flag not kept: $r"
    Assert (-not (Select-String -Quiet -SimpleMatch 'Secret-2' $env:OCSR_CLUSTER_STATE)) 'password stored in clear text'
    Assert-Throws { Set-MetroClusterResource nothere -PrimaryHostname x } 'Resource nothere was not found'
}

Test 'Test-MetroClusterResource reports the problems of each controller' {
    Set-MetroClusterResource 'MetroCluster Resource 1' -PrimaryHostname 127.0.0.2 -PrimaryCredential (New-Credential ocsr 'Passw0rd!') -PrimaryRequireSSL -SecondaryHostname 127.0.0.3 -SecondaryCredential (New-Credential limited 'Passw0rd!')
    Assert (-not (Get-MetroClusterResource 'MetroCluster Resource 1').SecondaryRequireSSL) 'an unset SSL flag not shown as false'
    $result = Test-MetroClusterResource 'MetroCluster Resource 1'
    Assert (-not $result -and -not $result.Successful -and -not $result.PrimaryControllerErrors) "primary: $($result.PrimaryControllerErrors)"
    Assert ($result.SecondaryControllerErrors -match 'lacks the capabilities') "secondary: $($result.SecondaryControllerErrors)"
    $noUser = Get-MetroClusterResource 'MetroCluster Resource 1'
    $noUser.PrimaryCredential = $null
    Assert (($noUser | Test-MetroClusterResource).PrimaryControllerErrors -match 'not valid') 'no error for a missing user'
}

function Get-ControllerState([string]$Controller) { Invoke-RestMethod "http://127.0.0.1:8099/state/$Controller" }

function Get-ClusterResource([string]$Name) { ([xml](Get-Content -Raw $env:OCSR_CLUSTER_STATE)).Cluster.Resource | Where-Object Name -eq $Name }

Test 'New-OcsrSnapMirrorGroup mirrors a volume to the other site and puts the resource in the group' {
    Add-SeededControllers
    $state = [xml](Get-Content -Raw $env:OCSR_CLUSTER_STATE)
    $lun1 = ($state.Cluster.Disk | Where-Object Volume -eq appvol).Clone()
    $lun1.LunPath = '/vol/appvol/lun1'
    $lun1.MbrSignature = '439041028'
    $state.Cluster.AppendChild($lun1) | Out-Null
    $state.Save($env:OCSR_CLUSTER_STATE)
    New-OcsrSnapMirrorGroup 'App Group' filer-a:appvol filer-b:appvol_mirror -DestinationAggregate aggr0 -DestinationIGroups site_b -Confirm:$false
    $b = Get-ControllerState filer-b
    Assert (($b.Relationships | Where-Object Destination -eq 'filer-b:appvol_mirror').State -eq 'snapmirrored') 'not snapmirrored'
    Assert (($b.Controller.Luns | Where-Object Path -eq '/vol/appvol_mirror/lun0').Maps.Igroup -eq 'site_b') 'LUN not mapped'
    $r = Get-OcsrSnapMirrorResource 'SnapMirror Resource 2'
    Assert ($r.SnapMirrorLocation1 -eq 'filer-a:appvol' -and $r.SnapMirrorLocation2 -eq 'filer-b:appvol_mirror' -and $r.SnapMirrorSchedule -eq '- - - -') "listed: $r"
    $res = Get-ClusterResource 'SnapMirror Resource 2'
    Assert ($res.Group -eq 'App Group' -and $res.State -eq 'Online') "resource: $($res.Group) $($res.State)"
    Assert ((Get-ClusterResource 'SnapMirror Disk 1').DependsOn -eq 'SnapMirror Resource 2') 'disk resource does not depend on the mirror'
    Assert ((Get-ClusterResource 'SnapMirror Disk 2').DependsOn -eq 'SnapMirror Resource 2') 'no resource for the second LUN'
}

function Assert-MirrorFails([string]$Destination, [string]$Pattern)
{
    try { New-OcsrSnapMirrorGroup 'App Group' filer-a:appvol $Destination -DestinationAggregate aggr0 -DestinationIGroups site_b -Confirm:$false; throw 'no error' }
    catch { Assert ($_.Exception.InnerException.Message -match $Pattern) "wrong error: $_" }
}

Test 'New-OcsrSnapMirrorGroup resumes on an existing relationship, and refuses a destination it cannot use' {
    Add-SeededControllers
    New-OcsrSnapMirrorGroup 'App Group' filer-a:smvol filer-b:smvol_mirror -DestinationAggregate aggr0 -DestinationIGroups site_b -SourceIGroups site_a -SnapMirrorSchedule '0 * * *' -Confirm:$false
    Assert ((Get-ClusterResource 'SnapMirror Resource 2').Group -eq 'App Group') 'no resource after resuming'
    Assert-MirrorFails filer-b:smvol_mirror 'already mirrored to another source \(filer-a:smvol\)'
    Assert-MirrorFails filer-b:vol0 'Existing destination volume vol0 of size \d+ does not match'
}

Test 'New-OcsrSnapMirrorGroup reports every validation error before it changes anything' {
    Add-SeededControllers
    Assert-Throws { New-OcsrSnapMirrorGroup 'App Group' filer-a:appvol filer-c:x -SnapMirrorSchedule often -DestinationAggregate aggr0 -DestinationIGroups site_b -Confirm:$false } '(?s)not recognized as a valid SnapMirror schedule.*Controller filer-c is not defined'
    Assert-Throws { New-OcsrSnapMirrorGroup 'App Group' filer-a:nothere filer-a:x -DestinationAggregate aggr0 -DestinationIGroups site_b -Confirm:$false } '(?s)Volume filer-a:nothere does not exist.*both defined at the same site A'
    Assert ((Get-ControllerState filer-a).Controller.Volumes.Name -notcontains 'x' -and $null -eq (Get-ClusterResource 'SnapMirror Resource 2')) 'changed'
}

Test "New-OcsrSnapMirrorGroup has a vFiler's parent create the vFiler's volume" {
    Add-SeededControllers
    Add-OcsrController vfiler-b1 -ManagementAddress 127.0.0.4 -Credential (New-Credential ocsr 'Passw0rd!') -ManagementProtocol HTTP | Out-Null
    Move-OcsrController vfiler-b1 B -Confirm:$false
    $vfiler = [ValriVik.ClusterResource.Config.ClusterRegistryConfigLoader]::new().LoadConfig().GetController('vfiler-b1')
    $vfiler.ControllerType = 'vFiler'
    $vfiler.VParent = 'filer-b'
    New-OcsrSnapMirrorGroup 'App Group' filer-a:appvol vfiler-b1:appvol_mirror -DestinationAggregate aggr0 -DestinationIGroups site_b -Confirm:$false
    Assert (((Get-ControllerState filer-b).Controller.Volumes | Where-Object Name -eq appvol_mirror).Owner -eq 'vfiler-b1') 'volume not given to the vFiler'
    Assert (((Get-ControllerState filer-a).Relationships | Where-Object Destination -eq 'vfiler-b1:appvol_mirror').State -eq 'snapmirrored') 'not snapmirrored'
}

# --- MetroCluster RPO ----------------------------------------------------------------------------

Test 'Get-OcsrMetroClusterRpo has no limit until Set-OcsrMetroClusterRpo sets one' {
    Assert ((Get-OcsrMetroClusterRpo) -eq [int]::MaxValue) 'default RPO'
    Set-OcsrMetroClusterRpo 15
    Assert ((Get-OcsrMetroClusterRpo) -eq 15) 'RPO not saved'
}

Test 'A second pwsh sees the same configuration' {
    Add-OcsrSite A | Out-Null
    Add-OcsrController c1 -ManagementAddress 127.0.0.2 | Out-Null
    Move-OcsrController c1 A -Confirm:$false
    $seen = & dotnet "$PSHOME/pwsh.dll" -NoProfile -Command "Import-Module '$Module'; (Get-OcsrSite A).Controllers"
    Assert ($seen -eq 'c1') "second pwsh saw '$seen'"
}

Remove-Item -ErrorAction SilentlyContinue $env:OCSR_CLUSTER_STATE
Write-Host "$script:passed passed, $script:failed failed"
if ($script:failed -gt 0) { exit 1 }
